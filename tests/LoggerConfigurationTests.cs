/*
 * Tests that LoggerConfiguration builds loggers writing to a file, to email through a local SMTP
 * server and to a database table read back with SQLite. They also cover loading the same setup
 * from appSettings and rejecting incomplete settings. Each test gets its own temporary folder.
 * After each test, cleanup flushes the global Serilog logger, empties appSettings and deletes the
 * folder. Parallel runs are disabled because tests share the global logger and the config file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;
using netDumbster.smtp;
using Xunit;

// Serilog.Log.Logger and the appSettings are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENBETIX.Utilities.Log.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so the folder and
    /// cleanup are per test.
    /// </summary>
    public class LoggerConfigurationTests : IDisposable
    {
        /// <summary>
        /// Created when the instance is built; every log file and SQLite database of the test goes
        /// here.
        /// </summary>
        private readonly string carpeta = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            // Must come before Directory.Delete: an open file sink keeps its log file locked and
            // the delete would fail.
            Serilog.Log.CloseAndFlush();
            // With no pairs this clears every key, so the next test's ReadFromAppSettings starts
            // from empty settings.
            SetAppSettings();
            Directory.Delete(this.carpeta, true);
        }

        #region trabajos
        [Fact]
        public void WriteToFile_escribe_una_linea_por_evento_desde_su_nivel()
        {
            string ruta = Path.Combine(this.carpeta, "app.log");
            // Minimum level Warning, so the Information call below must not appear in the file.
            var logger = new LoggerConfiguration("App").WriteToFile(ruta, LogEventLevel.Warning).CreateLogger();

            logger.Information("informacion");
            logger.Warning("aviso {Numero}", 5);
            logger.Error(new InvalidOperationException("roto"), "fallo");
            // Flushing closes the sink so every event is on disk before the file is read.
            Serilog.Log.CloseAndFlush();

            var lineas = File.ReadAllLines(ruta);
            // Each line is a timestamp with milliseconds and offset, then the level in brackets,
            // then the rendered message.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} [+-]\d\d:\d\d \[Warning\] aviso 5$", lineas[0]);
            Assert.EndsWith("[Error] fallo", lineas[1]);
            // The exception is written on its own line after the message line.
            Assert.Equal("System.InvalidOperationException: roto", lineas[2]);
            Assert.DoesNotContain(lineas, l => l.Contains("informacion"));
        }

        [Fact]
        public void CreateLogger_por_segunda_vez_libera_el_fichero_del_anterior()
        {
            string primera = Path.Combine(this.carpeta, "primera.log");
            new LoggerConfiguration("App").WriteToFile(primera).CreateLogger().Information("primero");
            // Building a second logger must close the first logger's file.
            new LoggerConfiguration("App").WriteToFile(Path.Combine(this.carpeta, "segunda.log")).CreateLogger();

            // FileShare.None throws IOException if any handle on the first file is still open.
            using (new FileStream(primera, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void WriteToFile_sin_ruta_usa_la_ruta_fechada_con_el_nombre_valido()
        {
            // The name "Mi/App" turns into the folder "MI_APP_LOG": the name is upper-cased and
            // the slash becomes an underscore, and today's date is added as dd_MM_yyyy.
            string esperada = $@"c:\Temp\MI_APP_LOG\LOG_{DateTime.Today:dd_MM_yyyy}.log";
            try
            {
                new LoggerConfiguration("Mi/App").WriteToFile().CreateLogger().Information("hola");
                Serilog.Log.CloseAndFlush();

                Assert.True(File.Exists(esperada));
            }
            finally
            {
                // The file lies outside the temporary folder, so Dispose would not remove it.
                File.Delete(esperada);
            }
        }

        [Fact]
        public void WriteToEmail_envia_un_correo_por_error_con_asunto_por_defecto()
        {
            // netDumbster listens on a free local port, read back through
            // servidor.Configuration.Port.
            using (var servidor = SimpleSmtpServer.Start())
            {
                var logger = new LoggerConfiguration("App")
                    .WriteToEmail("de@example.com", "para@example.com", "127.0.0.1", servidor.Configuration.Port)
                    .CreateLogger();

                // With no level given, Warning sends no mail but Error does, so exactly one mail
                // is expected.
                logger.Warning("aviso");
                logger.Error("fallo {Numero}", 3);

                var correo = Assert.Single(Correos(servidor, 1));
                // Default subject is "Log registrado. App: " followed by the application name.
                Assert.Equal("Log registrado. App: App", correo.Subject);
                Assert.Equal("para@example.com", correo.ToAddresses.Single().Address);
                Assert.Contains("[Error] fallo 3", correo.MessageParts[0].BodyData);
            }
        }

        [Fact]
        public void WriteToOracle_guarda_una_fila_por_evento_desde_informacion()
        {
            // The rows are read back with SqliteConnection, so the connection string points to a
            // SQLite file in the temp folder.
            string conexion = "Data Source=" + Path.Combine(this.carpeta, "log.db");
            // Default minimum is Information, so the Debug call adds no row.
            var logger = new LoggerConfiguration("App").WriteToOracle(conexion, "LOGS", OracleDBConfig.DriverType.ODP).CreateLogger();

            logger.Debug("depuracion");
            logger.Information("dato {Numero}", 7);

            var fila = Assert.Single(Filas(conexion, "LOGS", "LOG_LEVEL, MESSAGE, AppName"));
            Assert.Equal(new[] { "Information", "dato 7", "App" }, fila);
        }

        [Fact]
        public void ReadFromAppSettings_configura_los_tres_sumideros()
        {
            string ruta = Path.Combine(this.carpeta, "app.log");
            string conexion = "Data Source=" + Path.Combine(this.carpeta, "log.db");
            using (var servidor = SimpleSmtpServer.Start())
            {
                // Keys take the prefix CTILOG:. A "Write-to:X" key with an empty value turns sink
                // X on, and "X.name" keys give its parameters. Level and driver values are given
                // here in mixed case.
                SetAppSettings("CTILOG:AppName", "AppConfig",
                               "CTILOG:Write-to:File", "", "CTILOG:Write-to:File.path", ruta, "CTILOG:Write-to:File.minimunLevel", "warning",
                               "CTILOG:Write-to:Email", "", "CTILOG:Write-to:Email.from", "de@example.com", "CTILOG:Write-to:Email.to", "para@example.com",
                               "CTILOG:Write-to:Email.mailServer", "127.0.0.1", "CTILOG:Write-to:Email.port", servidor.Configuration.Port.ToString(),
                               "CTILOG:Write-to:Email.subject", "Asunto", "CTILOG:Write-to:Email.minimunLevel", "Fatal",
                               "CTILOG:Write-to:Oracle", "", "CTILOG:Write-to:Oracle.connectionString", conexion, "CTILOG:Write-to:Oracle.tableName", "TRAZAS",
                               "CTILOG:Write-to:Oracle.driver", "odp", "CTILOG:Write-to:Oracle.minimunLevel", "Error");

                var logger = new LoggerConfiguration().ReadFromAppSettings().CreateLogger();
                logger.Information("informacion");
                logger.Warning("aviso");
                logger.Error("fallo");
                logger.Fatal("fatal");
                Serilog.Log.CloseAndFlush();

                // Splitting on "] " keeps only the message after the level; Information is below
                // the file's Warning minimum.
                Assert.Equal(new[] { "aviso", "fallo", "fatal" }, File.ReadAllLines(ruta).Select(l => l.Split("] ")[1]));
                // The table's minimum is Error, so only "fallo" and "fatal" become rows, both
                // tagged with the configured AppName.
                Assert.Equal(new[] { new[] { "fallo", "AppConfig" }, new[] { "fatal", "AppConfig" } }, Filas(conexion, "TRAZAS", "MESSAGE, AppName"));
                // Email minimum is Fatal, so only the Fatal call sends a mail.
                var correo = Assert.Single(Correos(servidor, 1));
                Assert.Equal("Asunto", correo.Subject);
            }
        }

        [Fact]
        public void CreateLogger_sin_nombre_falla_y_deja_el_logger_global()
        {
            var anterior = Serilog.Log.Logger;

            Assert.Throws<ConfigurationErrorsException>(() => new LoggerConfiguration().WriteToFile(Path.Combine(this.carpeta, "app.log")).CreateLogger());
            // The failed CreateLogger must not have replaced Serilog.Log.Logger.
            Assert.Same(anterior, Serilog.Log.Logger);
        }

        [Fact]
        public void SerilogLogger_escribe_cada_nivel_con_maquina_y_aplicacion()
        {
            string conexion = "Data Source=" + Path.Combine(this.carpeta, "log.db");
            // Verbose minimum lets all twelve calls through.
            var logger = new LoggerConfiguration("App").WriteToOracle(conexion, "LOGS", OracleDBConfig.DriverType.OleDB, LogEventLevel.Verbose).CreateLogger();
            var ex = new InvalidOperationException("roto");

            logger.Verbose("m"); logger.Verbose(ex, "m");
            logger.Debug("m"); logger.Debug(ex, "m");
            logger.Information("m"); logger.Information(ex, "m");
            logger.Warning("m"); logger.Warning(ex, "m");
            logger.Error("m"); logger.Error(ex, "m");
            logger.Fatal("m"); logger.Fatal(ex, "m");

            var filas = Filas(conexion, "LOGS", "LOG_LEVEL, EXCEPTION IS NOT NULL, PROPERTIES, AppName");
            var niveles = new[] { "Verbose", "Debug", "Information", "Warning", "Error", "Fatal" };
            // SQLite evaluates "EXCEPTION IS NOT NULL" as 0 or 1. Each level therefore gives
            // "Level 0" for the call without an exception and then "Level 1" for the call with
            // one.
            Assert.Equal(niveles.SelectMany(n => new[] { n + " 0", n + " 1" }), filas.Select(f => f[0] + " " + f[1]));
            // The PROPERTIES column holds property elements, one of which carries the machine
            // name.
            Assert.All(filas, f => Assert.Contains($"<property key=\"MachineName\">{Environment.MachineName}</property>", f[2]));
            Assert.All(filas, f => Assert.Equal("App", f[3]));
        }
        #endregion

        #region reglas de la configuracion
        [Fact]
        public void ReadFromAppSettings_rechaza_email_y_oracle_incompletos()
        {
            SetAppSettings("CTILOG:AppName", "App", "CTILOG:Write-to:Email", "", "CTILOG:Write-to:Email.from", "de@example.com", "CTILOG:Write-to:Email.mailServer", "127.0.0.1");
            // Validation happens in ReadFromAppSettings itself, before any logger is built; here
            // Email.to is missing.
            var error = Assert.Throws<ConfigurationErrorsException>(() => new LoggerConfiguration().ReadFromAppSettings());
            Assert.Equal("Email.to not provided", error.Message);

            SetAppSettings("CTILOG:AppName", "App", "CTILOG:Write-to:Oracle", "", "CTILOG:Write-to:Oracle.connectionString", "Data Source=x.db", "CTILOG:Write-to:Oracle.driver", "ODP");
            // Settings are replaced first, so the Email error cannot mask this one; the only gap
            // is Oracle.tableName.
            error = Assert.Throws<ConfigurationErrorsException>(() => new LoggerConfiguration().ReadFromAppSettings());
            Assert.Equal("Oracle.tableName not provided", error.Message);
        }

        [Fact]
        public void ReadFromAppSettings_rechaza_un_nivel_desconocido()
        {
            SetAppSettings("CTILOG:AppName", "App", "CTILOG:Write-to:File", "", "CTILOG:Write-to:File.minimunLevel", "Critico");

            // An unrecognised level name fails with ArgumentException, not
            // ConfigurationErrorsException.
            Assert.Throws<ArgumentException>(() => new LoggerConfiguration().ReadFromAppSettings());
        }
        #endregion

        #region auxiliares
        /// <summary>
        /// Deja en appSettings solo las claves dadas, en pares clave, valor.
        /// </summary>
        private static void SetAppSettings(params string[] pares)
        {
            // Opens the running test host's own config file, the same one
            // ConfigurationManager.AppSettings reads.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Clear();
            for (int i = 0; i < pares.Length; i += 2)
                config.AppSettings.Settings.Add(pares[i], pares[i + 1]);
            config.Save(ConfigurationSaveMode.Modified);
            // Without the refresh, ConfigurationManager would keep serving its cached appSettings.
            ConfigurationManager.RefreshSection("appSettings");
        }

        private static List<string[]> Filas(string conexion, string tabla, string columnas)
        {
            var filas = new List<string[]>();
            using (var connection = new SqliteConnection(conexion))
            {
                connection.Open();
                // ORDER BY rowid returns rows in insertion order, so assertions can compare whole
                // sequences.
                using (var reader = new SqliteCommand($"SELECT {columnas} FROM {tabla} ORDER BY rowid", connection).ExecuteReader())
                    while (reader.Read())
                        filas.Add(Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i))).ToArray());
            }
            return filas;
        }

        /// <summary>
        /// Espera hasta un segundo a que lleguen los correos esperados.
        /// </summary>
        private static netDumbster.smtp.SmtpMessage[] Correos(SimpleSmtpServer servidor, int esperados)
        {
            // At most 20 waits of 50 ms, one second in all. It stops as soon as the expected count
            // has arrived and returns whatever arrived by then.
            for (int i = 0; i < 20 && servidor.ReceivedEmailCount < esperados; i++)
                Thread.Sleep(50);
            return servidor.ReceivedEmail;
        }
        #endregion
    }
}
