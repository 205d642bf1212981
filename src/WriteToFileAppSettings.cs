/*
 * Reads the file sink settings from appSettings; the CTILOG:Write-to:File key alone enables the
 * sink, and nothing else is required. ConfigurarFileAppSetting uses Verbose when no level is set.
 */
using System;
using System.Configuration;

namespace RENBETIX.Utilities.Log
{

    //      <appSettings>
    //          <add key = "CTILOG:Write-to:File"              value="" />
    //          <add key = "CTILOG:Write-to:File.path"         value="" />
    //          <add key = "CTILOG:Write-to:File.minimunLevel" value="" />
    //      </appSettings>
    public class WriteToFileAppSettings
    {
        public string Path
        {
            // When this is null or empty, ConfigurarFileAppSetting calls WriteToFile without a
            // path, which builds a dated default path from the application name.
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:File.path"];
        }
            
        public LogEventLevel? MinimunLevel
        {
            get {
                string valor = ConfigurationManager.AppSettings["CTILOG:Write-to:File.minimunLevel"];

                if (!string.IsNullOrEmpty(valor))
                    return (LogEventLevel)Enum.Parse(typeof(LogEventLevel), valor, true);
                else
                    return null;
            } 
        }

        /// <summary>
        /// Indica si esta habilitado
        /// </summary>
        /// <returns></returns>
        public  bool Habilitado()
        {
            //1. CTILOG:Write-to:File 
            return ConfigurationManager.AppSettings["CTILOG:Write-to:File"] != null;
        }
    }
}
