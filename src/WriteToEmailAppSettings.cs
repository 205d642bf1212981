/*
 * Reads the email sink settings from the application's appSettings, looking each key up on every
 * property access. The presence of the CTILOG:Write-to:Email key alone turns the sink on.
 * LoggerConfiguration.ConfigurarEmailAppSetting calls Validar first, so a missing sender,
 * recipient or server throws before any value is used. After that, if Habilitado is true, it reads
 * the optional subject, port, credentials and level, and uses its own defaults for any that are
 * empty. Every property returns the raw string except MinimunLevel, which is parsed to the enum.
 */
using System;
using System.Configuration;

namespace RENBETIX.Utilities.Log
{
    //https://github.com/serilog/serilog-sinks-email

    //  <appSettings> 
    //     <add key = "CTILOG:Write-to:Email"               value="" />
    //     <add key = "CTILOG:Write-to:Email.from"          value="" />
    //     <add key = "CTILOG:Write-to:Email.to"            value="" />
    //     <add key = "CTILOG:Write-to:Email.mailServer"    value="" />
    //     <add key = "CTILOG:Write-to:Email.subject"       value="" />
    //     <add key = "CTILOG:Write-to:Email.port"       value="" />
    //     <add key = "CTILOG:Write-to:Email.minimunLevel" value="" />    
    //     <add key = "CTILOG:Write-to:Email.credentials.userName"            value="" />  
    //     <add key = "CTILOG:Write-to:Email.credentials.password"            value="" />  
    //     <add key = "CTILOG:Write-to:Email.credentials.domain"            value="" />  
    // </appSettings> 
    
    public class WriteToEmailAppSettings 
    {
        public string From 
            { 
                // Each getter returns null when the key is missing, and the empty string when it
                // is present with an empty value.
                get => ConfigurationManager.AppSettings["CTILOG:Write-to:Email.from"];
            }
        
        public string To
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Email.to"];
        }
        
        public string MailServer
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Email.mailServer"];
        }

        public string Subject
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Email.subject"];
        }

        /// <summary>
        /// Kept as a string; ConfigurarEmailAppSetting converts a non-empty value with
        /// Convert.ToInt32, which throws FormatException on text such as "smtp", and uses 25 when
        /// the value is empty.
        /// </summary>
        public string Port
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Email.port"];
        }

        /// <summary>
        /// A non-empty user name is the only trigger for building a NetworkCredential. Password and
        /// Domain are read only in that case, and Domain is applied only when it is non-empty.
        /// </summary>
        public string UserName
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Email.credentials.userName"];
        }

        public string Password
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Email.credentials.password"];
        }

        public string Domain
        {
            get => ConfigurationManager.AppSettings["CTILOG:Write-to:Email.credentials.domain"];
        }
         
        public LogEventLevel? MinimunLevel
        { 
            get {
                string valor = ConfigurationManager.AppSettings["CTILOG:Write-to:Email.minimunLevel"];

                // The parse ignores case, so "error" gives Error, while an unknown name throws
                // ArgumentException. Null lets the caller apply its own default, which is Error
                // for email.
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
            //1. CTILOG:Write-to:Email 
            return ConfigurationManager.AppSettings["CTILOG:Write-to:Email"] != null;
        }

        /// <summary>
        /// Valida que la configuracion es correcta y carga correctamente
        /// </summary>
        public  bool Validar()
        {
            //1. CTILOG:Write-to:Email 
            if (ConfigurationManager.AppSettings["CTILOG:Write-to:Email"] != null)
            {
                //2. CTILOG:Write-to:Email.from
                string valorFrom = ConfigurationManager.AppSettings["CTILOG:Write-to:Email.from"];

                // The checks run in the order from, to, mailServer, and the first empty or missing
                // one throws, so each run reports only one problem.
                if (string.IsNullOrEmpty(valorFrom))
                    throw new ConfigurationErrorsException("Email.from not provided");

                //3. CTILOG:Write-to:Email.to
                string valorTo = ConfigurationManager.AppSettings["CTILOG:Write-to:Email.to"];

                if (string.IsNullOrEmpty(valorTo))
                    throw new ConfigurationErrorsException("Email.to not provided");

                //4. CTILOG:Write-to:Email.mailServer
                string valorMailServer = ConfigurationManager.AppSettings["CTILOG:Write-to:Email.mailServer"];

                if (string.IsNullOrEmpty(valorMailServer))
                    throw new ConfigurationErrorsException("Email.mailServer not provided");

                // Returns true only when the sink is enabled and all three required keys are set;
                // ConfigurarEmailAppSetting ignores the result and relies on the exceptions.
                return true;
            }
            else
                return false;
        }
    }
}
