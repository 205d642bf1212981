namespace RENBETIX.Utilities.Log
{
    /// <summary>
    /// Niveles de log de la libreria; CastToSerilogLevel los traduce a los de Serilog.
    /// </summary>
    public enum LogEventLevel
    {
        Verbose,
        Debug,
        Information,
        Warning,
        Error,
        Fatal
    }
}
