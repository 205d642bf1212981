/*
 * Immutable settings for the email log sink: the constructor stores each value once and the
 * getters only read them back. LoggerConfiguration.WriteToEmail builds it, and AddEmailLogger
 * copies the fields into the sink's EmailConnectionInfo when CreateLogger runs.
 */
using System.Net;

namespace RENBETIX.Utilities.Log
{
    public class EmailConfig
    {
        private string fromEmail = string.Empty;
        private string toEmail = string.Empty;
        private string mailServer = string.Empty;
        private int port;
        private string emailSubject = string.Empty;
        private ICredentialsByHost networkCredentials;
        private LogEventLevel minimunLevel;

        //constructor
        public EmailConfig(string fromEmail,
                           string toEmail,
                           string mailServer,
                           int port = 25,
                           string emailSubject = "", 
                           ICredentialsByHost networkCredentials = null,
                           LogEventLevel minimunLevel = LogEventLevel.Verbose )
        {
            this.fromEmail = fromEmail;
            this.toEmail = toEmail;
            this.mailServer = mailServer;
            this.port = port;
            // An empty subject is kept as it is here; AddEmailLogger swaps it for "Log registrado.
            // App: " followed by the application name.
            this.emailSubject = emailSubject;
            // Null means no credentials, because AddEmailLogger sets NetworkCredentials on the
            // connection only when this value is non-null.
            this.networkCredentials = networkCredentials;
            this.minimunLevel = minimunLevel;
        }


        //Properties
        public string FromEmail { get { return fromEmail; } }
        public string ToEmail { get { return toEmail; } }
        public string MailServer { get { return mailServer; } }
        public int Port { get { return port; } }
        public string EmailSubject { get { return emailSubject; } }
        public ICredentialsByHost NetworkCredentials { get { return networkCredentials; } }
        public LogEventLevel MinimunLevel { get { return minimunLevel; } }
    }
}
