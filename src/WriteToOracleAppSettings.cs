/*
 * Reads the Oracle sink settings from appSettings, looking each key up on every access. The
 * presence of the CTILOG:Write-to:Oracle key, even with an empty value, enables the sink.
 * ConfigurarOracleAppSetting calls Validar before anything else, so a missing connection string,
 * table name or driver throws ConfigurationErrorsException. Only after that does it read
 * MinimunLevel (Information when absent) and, if enabled, Driver, ConnectionString and TableName,
 * which it passes to WriteToOracle.
 */
using System;
using System.Configuration;

namespace RENBETIX.Utilities.Log
{

    //      <appSettings>
    //          <add key = "CTILOG:Write-to:Oracle"                  value="" />
    //          <add key = "CTILOG:Write-to:Oracle.connectionString" value="" />
    //          <add key = "CTILOG:Write-to:Oracle.tableName"        value="" />
    //          <add key = "CTILOG:Write-to:Oracle.driver"           value="" />
    //          <add key = "CTILOG:Write-to:Oracle.minimunLevel"     value="" />
    //      </appSettings>
    public class WriteToOracleAppSettings
    {
        public string ConnectionString
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle.connectionString"];
        }
            
        public string TableName
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle.tableName"];
        }

        public OracleDBConfig.DriverType Driver
        {
            // Parsed on each read and ignoring case, so "odp" gives ODP; a missing key makes
            // Enum.Parse throw. ConfigurarOracleAppSetting reads this only after Validar has
            // checked the key.
            get => (OracleDBConfig.DriverType)Enum.Parse(typeof(OracleDBConfig.DriverType), ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle.driver"], true);
        }
            
        public LogEventLevel? MinimunLevel
        {
            get {
                string valor = ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle.minimunLevel"];

                // An empty or missing value gives null, and the caller then uses Information; an
                // unrecognised level name throws ArgumentException.
                if ( !string.IsNullOrEmpty( valor ))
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
            //1. CTILOG:Write-to:Oracle 
            return ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle"] != null;
        }

        /// <summary>
        /// Valida que la configuracion es correcta y carga correctamente
        /// </summary>
        public  bool Validar()
        {
            //1. CTILOG:Write-to:Oracle 
            if (ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle"] != null)
            {
                //2. CTILOG:Write-to:Oracle.connectionString
                string valorConnectionString = ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle.connectionString"];

                // The required keys are checked in order: connection string, table name, driver.
                // The first one that is missing stops validation.
                if (string.IsNullOrEmpty(valorConnectionString))
                    throw new ConfigurationErrorsException("Oracle.connectionString not provided");

                //3. CTILOG:Write-to:Oracle.tableName
                string valorTableName = ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle.tableName"];

                if (string.IsNullOrEmpty(valorTableName))
                    throw new ConfigurationErrorsException("Oracle.tableName not provided");

                //4. CTILOG:Write-to:Oracle.driver
                string valorDriver = ConfigurationManager.AppSettings["CTILOG:Write-to:Oracle.driver"];

                if (string.IsNullOrEmpty(valorDriver))
                    throw new ConfigurationErrorsException("Oracle.driver not provided");

                // Reached only when the sink is enabled and all three required keys are non-empty.
                return true;
            }
            else
                return false;
        }
    }
}
