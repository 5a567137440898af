/*
 * SMTP settings supplied entirely by the caller: the credentials, port, host and SSL flag are set
 * once in the constructor and are read-only afterwards, while delivery is always over the network
 * without default credentials.
 */
using System.Net.Mail;

namespace UtilitiesLib.Emails
{
    public class GeneralEmailService : IEmailService
    {
        public int Port { get; private set; }
        public string Host { get; private set; }
        public bool EnableSSL { get; private set; }
        public SmtpDeliveryMethod DeliveryMethod => SmtpDeliveryMethod.Network;
        public bool UseDefaultCredentials => false;
        public string Username { get; private set; }
        public string Password { get; private set; }
        public GeneralEmailService(string username, string password, int port, string host, bool enableSSL)
        {
            Username = username;
            Password = password;
            Port = port;
            Host = host;
            EnableSSL = enableSSL;
        }
    }
}
