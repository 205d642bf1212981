using Serilog;
using Serilog.Events;
using Serilog.Sinks.Email;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Text;

namespace RENBETIX.Utilities.Log
{
    /// <summary>
    /// Clase que realiza la configuracion de los sumideros de log, para el Helper de Serilog
    /// www.serilog.net
    /// </summary>
    public class LoggerConfiguration
    {
        #region atributos
        /// <summary>
        /// Must be non-empty before CreateLogger, which throws otherwise; it also names the default
        /// log folder.
        /// </summary>
        private string nombreAplicacion = string.Empty;
        private OracleDBConfig database = null;
        private EmailConfig emailConfig = null;
        private FileConfig fileConfig = null;
        #endregion

        #region constructores
        public LoggerConfiguration()
        {
            //empty
        }

        public LoggerConfiguration(string nombreAplicacion)
        {
            this.nombreAplicacion = nombreAplicacion;
        }
        #endregion

        #region metodos publicos
      
        /// <summary>
        /// tomamos la configuracion del AppSettings
        /// </summary>
        public LoggerConfiguration ReadFromAppSettings()
        {
            // App name is read first so the default file path built in WriteToFile can use it.
            this.NombreAplicacionAppSettings();
            // Oracle and e-mail validation throw on incomplete settings, so a partial config fails
            // here rather than at the first write.
            this.ConfigurarOracleAppSetting();
            this.ConfigurarEmailAppSetting();
            this.ConfigurarFileAppSetting();
            return this;
        }

        /// <summary>
        /// Each call replaces any earlier Oracle setting; only one table is supported.
        /// </summary>
        public LoggerConfiguration WriteToOracle(string connectionString, string nombreTabla, OracleDBConfig.DriverType driver , LogEventLevel minimunLevel= LogEventLevel.Information)
        {
            database = new OracleDBConfig(connectionString, nombreTabla, driver, minimunLevel);
            return this;
        }
        #endregion

        #region metodos publicos

        /// <summary>
        /// Añade el envio de los logs por email
        /// </summary>
        public LoggerConfiguration WriteToEmail(string fromEmail,
                                                string toEmail,
                                                string mailServer,
                                                int port = 25,
                                                string emailSubject = "",
                                                ICredentialsByHost networkCredentials = null,
                                                LogEventLevel minimunLevel = LogEventLevel.Error
                                                )
        {
            // A later call, or ReadFromAppSettings, overwrites this, so the last one wins.
            this.emailConfig = new EmailConfig(fromEmail, toEmail, mailServer, port, emailSubject, networkCredentials, minimunLevel);
            return this;
        }


        /// <summary>
        /// Añade ficheros planos, con el siguiente formato de fichero LOG_dd_mm_yyyy.log, donde dd_mm_yyyy es la
        /// fecha actual. El fichero se estructura en tres columnas, (1) la fecha, (2) el Level y (3) el mensaje.
        /// </summary>
        /// <param name="rutaFichero"></param>
        public LoggerConfiguration WriteToFile(string rutaFichero="", LogEventLevel minimunLevel = LogEventLevel.Verbose)
        {
            // The default path is fixed at call time: the date is today's when WriteToFile runs,
            // so a long-running process keeps writing to the first day's file. Example: app
            // "My:App" on 5 Mar 2024 gives c:\Temp\MY_APP_LOG\LOG_05_03_2024.log.
            if (string.IsNullOrEmpty(rutaFichero))
                rutaFichero = $@"c:\Temp\{GetNombreFicheroValido(this.nombreAplicacion).ToUpper()}_LOG\LOG_{DateTime.Today.ToString("dd_MM_yyyy")}.log";

            // Also replaces an earlier file setting.
            this.fileConfig = new FileConfig(rutaFichero, minimunLevel);
            return this;
        }

        /// <summary>
        /// Creacion final de la configuracion para conocer los sumideros de informacion
        /// </summary>
        /// <returns></returns>
        public ILogger CreateLogger()
        {
            // Checked before any sink is built, so a nameless logger never replaces the global
            // one.
            if (string.IsNullOrEmpty(nombreAplicacion))
                throw new ConfigurationErrorsException("NombreAplicacion not defined");
            
            // The previous process-wide logger is disposed before any sink is built, as a sink
            // opens its file when it is added.
            Serilog.Log.CloseAndFlush();

            // Root level is Verbose so each sink's own restrictedToMinimumLevel is the only
            // filter; raising it would hide events from every sink.
            var crear = new Serilog.LoggerConfiguration()
                                   .Enrich.WithMachineName()
                                   .Enrich.WithProperty("AppName", this.nombreAplicacion, false)
                                   .MinimumLevel.Verbose();

            //si tengo la configuracion de Oracle
            if (database != null)
                AddOracleLogger(crear);
       
            //si tengo la coonfiguracion de Email
            if (emailConfig != null)
                AddEmailLogger(crear);

            //si tengo la configuracion de Fichero
            if (fileConfig != null)
                AddFileLogger(crear);

            // Replaces the process-wide Serilog logger, disposed above.
            Serilog.Log.Logger = crear.CreateLogger();
                  
            return new SerilogLogger();
        }
        #endregion


        #region metodos privados de Configuracion
        /// <summary>
        /// Añade sumideros de ficheros para los logs
        /// </summary>
        /// <param name="loggerConfig"></param>
        private void AddFileLogger(Serilog.LoggerConfiguration loggerConfig) 
        {
            // The file size limit is 1073741824 bytes, which is 1 GiB.
            loggerConfig.WriteTo
                .File(this.fileConfig.Ruta, this.CastToSerilogLevel(this.fileConfig.MinimunLevel), outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}", fileSizeLimitBytes: 1073741824);
        }


        /// <summary>
        /// Añade sumideros para Oracle
        /// </summary>
        /// <param name="loggerConfig"></param>
        private void AddOracleLogger(Serilog.LoggerConfiguration loggerConfig) 
        {
            // The column name must match the enriched AppName property exactly, or the column is
            // left empty.
            var dataColumnCustomList = new[] {
                                              new DataColumn(){ DataType = typeof(string),  ColumnName = "AppName"}
                                             };

            //La tabla de registro adicional debe contener las columnas:
            //            LOG_LEVEL   text 
            //            MESSAGE,    text 
            //            TIMESTAMP   text 
            //            EXCEPTION   text 
            //            PROPERTIES  text -- texto tipo xml
            loggerConfig.WriteTo
                        .Oracle(database.ConnectionString, database.NombreTable, database.Driver.ToString(), autoCommit: true, restrictedToMinimumLevel: this.CastToSerilogLevel(database.MinimunLevel), additionalDataColumns: dataColumnCustomList);
        }

        /// <summary>
        /// Añade sumideros para Email
        /// </summary>
        /// <param name="loggerConfig"></param>
        private void AddEmailLogger(Serilog.LoggerConfiguration loggerConfig) 
        {
            //documentacion https://github.com/serilog/serilog-sinks-email/

            var connInfo = new EmailConnectionInfo()
            {
                FromEmail = this.emailConfig.FromEmail,
                ToEmail = this.emailConfig.ToEmail,
                MailServer = this.emailConfig.MailServer,
                Port = this.emailConfig.Port,
            };

            // Null or empty subject falls back to one naming the application.
            if (string.IsNullOrEmpty(this.emailConfig.EmailSubject))
                connInfo.EmailSubject = "Log registrado. App: " + this.nombreAplicacion;
            else
                connInfo.EmailSubject = this.emailConfig.EmailSubject;

            if (this.emailConfig.NetworkCredentials != null)
                connInfo.NetworkCredentials = this.emailConfig.NetworkCredentials;

            //configuramos
            loggerConfig.WriteTo
                    .Email(connInfo, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}", 
                           restrictedToMinimumLevel: this.CastToSerilogLevel(this.emailConfig.MinimunLevel));
        }
        #endregion

        #region metodos privados de lectura de configuracion AppSetting
        /// <summary>
        /// Realiza la configuracion de los logs usando AppSettings y WriteToOracleAppSettings
        /// </summary>
        private void ConfigurarOracleAppSetting()
        {
            // Validar runs even when Oracle is disabled; it returns false then and throws only if
            // enabled and incomplete.
            var oracleSettings = new WriteToOracleAppSettings();
            oracleSettings.Validar();

            // Oracle defaults to Information when no level is configured.
            var minimoNivel = LogEventLevel.Information;
            if (oracleSettings.MinimunLevel.HasValue)
                minimoNivel = oracleSettings.MinimunLevel.Value;

            // Driver is parsed only here, after Validar confirmed the key is non-empty; an unknown
            // name still makes Enum.Parse throw.
            if (oracleSettings.Habilitado())
                this.WriteToOracle(oracleSettings.ConnectionString, oracleSettings.TableName, oracleSettings.Driver, minimoNivel);
        }

        /// <summary>
        /// Realiza la configuracion de email de los logs usando AppSettings y WriteToEmailAppSettings (Esto es opcional)
        /// </summary>
        private void ConfigurarEmailAppSetting() 
        {
            var emailSettings = new WriteToEmailAppSettings();
            emailSettings.Validar();

            if (emailSettings.Habilitado())
            {
                int port = 25;
                string subject = "";
                ICredentialsByHost cred = null;
                // E-mail defaults to Error so routine entries do not send mail.
                var minimunLevel = LogEventLevel.Error;

                // A non-numeric port throws FormatException from Convert.ToInt32.
                if (!string.IsNullOrEmpty(emailSettings.Port))
                    port = Convert.ToInt32(emailSettings.Port);

                if (!string.IsNullOrEmpty(emailSettings.Subject))
                    subject = emailSettings.Subject;

                // Credentials are built only when a user name is set; a missing password then
                // becomes null.
                if (!string.IsNullOrEmpty(emailSettings.UserName))
                    cred = GetCredentials(emailSettings);

                if (emailSettings.MinimunLevel.HasValue)
                    minimunLevel = emailSettings.MinimunLevel.Value;

                this.WriteToEmail(emailSettings.From, emailSettings.To, emailSettings.MailServer, port, subject, cred, minimunLevel);
            }
        }


        /// <summary>
        /// Lee la configuracion del Fichero, en el AppSetting y añade a la confiugracion
        /// </summary>
        private void ConfigurarFileAppSetting()
        {
            var fileSettings = new WriteToFileAppSettings();
                        
            // No validation for the file sink: enabled with no path falls back to the default path
            // under c:\Temp.
            if (fileSettings.Habilitado())
            {
                var minimunLevel = LogEventLevel.Verbose;
                if (fileSettings.MinimunLevel.HasValue)
                    minimunLevel = fileSettings.MinimunLevel.Value;

                if (string.IsNullOrEmpty(fileSettings.Path))
                    this.WriteToFile(minimunLevel: minimunLevel);
                else
                    this.WriteToFile(fileSettings.Path, minimunLevel);
            }
        }


        /// <summary>
        /// Lee el nombre de la aplicacion desde AppSetting
        /// </summary>
        private void NombreAplicacionAppSettings()
        {
            // If the key is absent or empty, a name passed to the constructor is kept.
            string valor = ConfigurationManager.AppSettings["CTILOG:AppName"];

            if (!string.IsNullOrEmpty(valor))
                this.nombreAplicacion = valor;
        }
        #endregion

        #region Metodos Auxiliares
        /// <summary>
        /// Maps this library's level enum onto Serilog's; any unlisted value becomes Verbose, so it
        /// logs everything rather than failing.
        /// </summary>
        private Serilog.Events.LogEventLevel CastToSerilogLevel(Log.LogEventLevel logLevel)
        {
            switch (logLevel)
            {
                case Log.LogEventLevel.Verbose:
                    return Serilog.Events.LogEventLevel.Verbose;

                case Log.LogEventLevel.Debug:
                    return Serilog.Events.LogEventLevel.Debug;

                case Log.LogEventLevel.Information:
                    return Serilog.Events.LogEventLevel.Information;

                case Log.LogEventLevel.Warning:
                    return Serilog.Events.LogEventLevel.Warning;

                case Log.LogEventLevel.Error:
                    return Serilog.Events.LogEventLevel.Error;

                case Log.LogEventLevel.Fatal:
                    return Serilog.Events.LogEventLevel.Fatal;

                default:
                    return Serilog.Events.LogEventLevel.Verbose;
            }
        }


        /// <summary>
        /// Procesa el nombre, eliminando caracteres no validos
        /// </summary>
        /// <param name="texto"></param>
        /// <returns></returns>
        private string GetNombreFicheroValido(string texto) 
        {
            // Invalid file-name characters become '_' so the app name can be a folder name; a null
            // name gives an empty string here, and CreateLogger checks the name later.
            var nombreFichero = new StringBuilder(texto);

            foreach (char c in Path.GetInvalidFileNameChars()) 
                nombreFichero.Replace(c, '_');
            
            return nombreFichero.ToString();
        }

        /// <summary>
        /// Construye los credenciales de acceso para emails
        /// </summary>
        /// <param name="emailConfig"></param>
        /// <returns></returns>
        private static NetworkCredential GetCredentials( WriteToEmailAppSettings emailConfig ) 
        {
            var credenciales = new NetworkCredential(emailConfig.UserName, emailConfig.Password);
            // Domain is applied only when set.
            if (!string.IsNullOrEmpty(emailConfig.Domain))
                credenciales.Domain = emailConfig.Domain;

            return credenciales;
        }
        #endregion
    }
}
