/*
 * Immutable holder of the log file path and minimum level that AddFileLogger reads; WriteToFile
 * puts in a dated default path when it is given an empty one.
 */
namespace RENBETIX.Utilities.Log
{
    public class FileConfig
    {
        private string ruta = string.Empty;
        private LogEventLevel minimunLevel;

        //constructor
        public FileConfig(string ruta,
                          LogEventLevel minimunLevel = LogEventLevel.Verbose  )
        {
            this.ruta = ruta;
            this.minimunLevel = minimunLevel;
        }

        //Properties
        public string Ruta { get { return ruta; } }
        public LogEventLevel MinimunLevel { get { return minimunLevel; } }
    }
}
