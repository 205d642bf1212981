using System;

namespace RENBETIX.Utilities.Log.Example
{
    /// <summary>
    /// Configura el log desde App.config y escribe los argumentos y un error.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            ILogger logger = new LoggerConfiguration().ReadFromAppSettings().CreateLogger();

            foreach (string arg in args)
                logger.Information("Argumento {Argumento}", arg);

            logger.Error(new InvalidOperationException("Error de ejemplo"), "El ejemplo termina con un error");
        }
    }
}
