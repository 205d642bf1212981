// Stand-in for the Oracle sink and the Oracle database, neither of which can be had here: only
// the WriteTo.Oracle call that LoggerConfiguration.AddOracleLogger makes. Each event becomes one
// row of the table in the SQLite database that the connection string names (Microsoft.Data.Sqlite);
// the driver name is not used, and every row is committed as it is written.
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    public static class OracleLoggerConfigurationExtensions
    {
        /// <summary>
        /// Añade el sumidero de base de datos.
        /// </summary>
        public static LoggerConfiguration Oracle(this LoggerSinkConfiguration sinkConfiguration,
                                                 string connectionString,
                                                 string tableName,
                                                 string driver,
                                                 bool autoCommit = true,
                                                 LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
                                                 DataColumn[] additionalDataColumns = null)
        {
            // The autoCommit argument is ignored in this stub, as is driver, and rows go to a
            // SQLite file, unlike the real sink, which writes to an Oracle database.
            return sinkConfiguration.Sink(new OracleSink(connectionString, tableName, additionalDataColumns ?? new DataColumn[0]), restrictedToMinimumLevel);
        }
    }

    /// <summary>
    /// Escribe cada evento como una fila de la tabla.
    /// </summary>
    class OracleSink : ILogEventSink
    {
        private static readonly string[] columnas = { "LOG_LEVEL", "MESSAGE", "TIMESTAMP", "EXCEPTION", "PROPERTIES" };
        private readonly string connectionString;
        private readonly string[] adicionales;
        private readonly string createSql;
        private readonly string insertSql;
        private readonly object bloqueo = new object();
        private bool tablaCreada;

        public OracleSink(string connectionString, string tableName, DataColumn[] additionalDataColumns)
        {
            this.connectionString = connectionString;
            this.adicionales = additionalDataColumns.Select(c => c.ColumnName).ToArray();
            var nombres = columnas.Concat(this.adicionales).Select(Quote).ToArray();
            this.createSql = $"CREATE TABLE IF NOT EXISTS {Quote(tableName)} ({string.Join(", ", nombres.Select(n => n + " TEXT"))})";
            this.insertSql = $"INSERT INTO {Quote(tableName)} ({string.Join(", ", nombres)}) VALUES ({string.Join(", ", nombres.Select((n, i) => "$p" + i))})";
        }

        public void Emit(LogEvent logEvent)
        {
            var propiedades = new XElement("properties", logEvent.Properties.Select(p => new XElement("property", new XAttribute("key", p.Key), Render(p.Value))));
            var valores = new object[] { logEvent.Level.ToString(), logEvent.RenderMessage(), logEvent.Timestamp.ToString("o"), logEvent.Exception?.ToString(), propiedades.ToString() }
                .Concat(this.adicionales.Select(c => logEvent.Properties.TryGetValue(c, out var v) ? Render(v) : null))
                .ToArray();

            lock (this.bloqueo)
            {
                using (var connection = new SqliteConnection(this.connectionString))
                {
                    connection.Open();
                    if (!this.tablaCreada)
                    {
                        using (var create = new SqliteCommand(this.createSql, connection))
                            create.ExecuteNonQuery();
                        this.tablaCreada = true;
                    }

                    using (var insert = new SqliteCommand(this.insertSql, connection))
                    {
                        for (int i = 0; i < valores.Length; i++)
                            insert.Parameters.AddWithValue("$p" + i, valores[i] ?? DBNull.Value);
                        insert.ExecuteNonQuery();
                    }
                }
            }
        }

        private static string Render(LogEventPropertyValue value) => value is ScalarValue scalar ? scalar.Value?.ToString() : value.ToString();

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    }
}
