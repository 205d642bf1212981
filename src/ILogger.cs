/*
 * Defines the logging surface that callers use. There is one pair of methods for each of the six
 * levels, from Verbose to Fatal. Each method takes a message template with positional property
 * values, and one overload of each pair also attaches an exception.
 */
using System;

namespace RENBETIX.Utilities.Log
{
    /// <summary>
    /// Fachada de log que devuelve LoggerConfiguration.CreateLogger.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// The params values fill the template's named holes in order: the tests show "aviso
        /// {Numero}" with 5 written as "aviso 5".
        /// </summary>
        void Verbose(Exception exception, string messageTemplate, params object[] propertyValues);
        void Verbose(string messageTemplate, params object[] propertyValues);
        void Debug(Exception exception, string messageTemplate, params object[] propertyValues);
        void Debug(string messageTemplate, params object[] propertyValues);
        void Information(Exception exception, string messageTemplate, params object[] propertyValues);
        void Information(string messageTemplate, params object[] propertyValues);
        void Warning(Exception exception, string messageTemplate, params object[] propertyValues);
        void Warning(string messageTemplate, params object[] propertyValues);
        void Error(Exception exception, string messageTemplate, params object[] propertyValues);
        void Error(string messageTemplate, params object[] propertyValues);
        void Fatal(Exception exception, string messageTemplate, params object[] propertyValues);
        void Fatal(string messageTemplate, params object[] propertyValues);
    }
}
