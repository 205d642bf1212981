/*
 * Immutable settings for the Oracle log sink, filled by LoggerConfiguration.WriteToOracle and read
 * by AddOracleLogger when CreateLogger runs. The constructor defaults the level to Verbose, but
 * WriteToOracle and the appSettings path both default it to Information.
 */
namespace RENBETIX.Utilities.Log
{
    public class OracleDBConfig
    {
        #region enumeradores
        /// <summary>
        /// Tipos de drivers disponibles para conectar con Oracle
        /// </summary>
        public enum DriverType
        {
            /// <summary>
            /// AddOracleLogger passes Driver.ToString(), so the sink receives the name "OleDB" or
            /// "ODP", not these numbers.
            /// </summary>
            OleDB = 1,
            ODP = 2
        }
        #endregion

        #region atributos
        private string connectionString = string.Empty;
        private string nombreTable = string.Empty;
        private DriverType driver;
        private LogEventLevel minimunLevel;
        #endregion

        #region constructores
        public OracleDBConfig( string connectionString, string nombreTabla, DriverType driver, LogEventLevel minimunLevel = LogEventLevel.Verbose )
        {
            this.connectionString = connectionString;
            this.nombreTable = nombreTabla;
            this.driver = driver;
            this.minimunLevel = minimunLevel;
        }
        #endregion

        #region propiedades
        public string ConnectionString { get { return connectionString; } }
        public string NombreTable { get { return this.nombreTable; } }
        public DriverType Driver { get { return this.driver; } }
        public LogEventLevel MinimunLevel { get { return this.minimunLevel; } }
        #endregion

    }
}
