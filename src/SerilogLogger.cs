/*
 * Forwards each call to the static Serilog.Log, so every message goes to whatever process-wide
 * logger is current. LoggerConfiguration.CreateLogger assigns Serilog.Log.Logger and then returns
 * a new instance of this class. The instance keeps no logger of its own, so all instances share
 * one pipeline, and a later CreateLogger call redirects the ones that already exist. Before
 * CreateLogger runs, Serilog's default logger is silent and drops every event.
 */
using System;

namespace RENBETIX.Utilities.Log
{
    public class SerilogLogger : ILogger, IDisposable
    {
        /// <summary>
        /// Never assigned, so Dispose does nothing and sinks are not flushed through this object.
        /// </summary>
        readonly Action _dispose;
      
        /// <summary>
        /// The exception overloads attach the exception to the event; the file and email output
        /// templates print it through {Exception} after the message line.
        /// </summary>
        public  void Debug(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            // propertyValues fill the template's placeholders in order. For example, "User {Id}"
            // with 5 gives the property Id = 5.
            Serilog.Log.Debug(exception, messageTemplate, propertyValues);
        }

      
        public void Debug(string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Debug(messageTemplate, propertyValues);
        }

      
        public void Error(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Error(exception, messageTemplate, propertyValues);
        }

       
        public void Error(string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Error(messageTemplate, propertyValues);
        }

       
        public void Fatal(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Fatal(exception, messageTemplate, propertyValues);
        }

        
        public void Fatal(string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Fatal(messageTemplate, propertyValues);
        }

       
        public void Information(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Information(exception, messageTemplate, propertyValues);
        }

  
        public void Information(string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Information(messageTemplate, propertyValues);
        }

        
        public void Verbose(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Verbose(exception, messageTemplate, propertyValues);
        }

        
        public void Verbose(string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Verbose(messageTemplate, propertyValues);
        }

        
        public void Warning(Exception exception, string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Warning(exception, messageTemplate, propertyValues);
        }

        
        public void Warning(string messageTemplate, params object[] propertyValues)
        {
            Serilog.Log.Warning(messageTemplate, propertyValues);
        }

        
        /// <summary>
        /// Sinks are flushed by Serilog.Log.CloseAndFlush, which LoggerConfiguration.CreateLogger
        /// calls before it replaces the logger.
        /// </summary>
        public void Dispose()
        {
            if (_dispose != null)
                _dispose();
        }
    }
}
