// Stand-in for the Serilog.Sinks.Email package, which no registry here serves: only the members
// that LoggerConfiguration.AddEmailLogger calls. Each event is rendered with the output template
// and sent as one mail through System.Net.Mail.SmtpClient.
using System.IO;
using System.Net;
using System.Net.Mail;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;
using Serilog.Sinks.Email;

namespace Serilog.Sinks.Email
{
    /// <summary>
    /// Datos de conexion al servidor de correo.
    /// </summary>
    public class EmailConnectionInfo
    {
        public string FromEmail { get; set; }
        public string ToEmail { get; set; }
        public string MailServer { get; set; }
        public int Port { get; set; }
        public string EmailSubject { get; set; }
        public ICredentialsByHost NetworkCredentials { get; set; }
    }

    /// <summary>
    /// Envia cada evento como un correo.
    /// </summary>
    class EmailSink : ILogEventSink
    {
        private readonly EmailConnectionInfo connectionInfo;
        private readonly MessageTemplateTextFormatter formatter;

        public EmailSink(EmailConnectionInfo connectionInfo, string outputTemplate)
        {
            this.connectionInfo = connectionInfo;
            this.formatter = new MessageTemplateTextFormatter(outputTemplate);
        }

        public void Emit(LogEvent logEvent)
        {
            var body = new StringWriter();
            this.formatter.Format(logEvent, body);

            using (var client = new SmtpClient(this.connectionInfo.MailServer, this.connectionInfo.Port))
            {
                if (this.connectionInfo.NetworkCredentials != null)
                    client.Credentials = this.connectionInfo.NetworkCredentials;

                client.Send(this.connectionInfo.FromEmail, this.connectionInfo.ToEmail, this.connectionInfo.EmailSubject, body.ToString());
            }
        }
    }
}

namespace Serilog
{
    public static class EmailLoggerConfigurationExtensions
    {
        /// <summary>
        /// Añade el sumidero de correo.
        /// </summary>
        public static LoggerConfiguration Email(this LoggerSinkConfiguration sinkConfiguration,
                                                EmailConnectionInfo connectionInfo,
                                                string outputTemplate,
                                                LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose)
        {
            return sinkConfiguration.Sink(new EmailSink(connectionInfo, outputTemplate), restrictedToMinimumLevel);
        }
    }
}
