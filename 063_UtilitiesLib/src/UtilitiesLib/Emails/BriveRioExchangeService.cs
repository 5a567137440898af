/*
 * Fixed SMTP settings for one hosted mail service: port 587 with SSL, network delivery, and no
 * default credentials. Only the username and password come from the caller.
 */
using System.Net.Mail;

namespace UtilitiesLib.Emails
{
    public class BriveRioExchangeService : IEmailService
    {
        private string m_Username;
        private string m_Password;
        public int Port => 587;
        public string Host => "smtp.office365.com";
        public bool EnableSSL => true;
        public SmtpDeliveryMethod DeliveryMethod => SmtpDeliveryMethod.Network;
        public bool UseDefaultCredentials => false;
        public string Username => m_Username;
        public string Password => m_Password;

        /// <summary>
        /// The credentials are stored as given and returned unchanged; Emailer turns them into a
        /// NetworkCredential.
        /// </summary>
        public BriveRioExchangeService(string username, string password)
        {
            m_Username = username;
            m_Password = password;
        }
    }
}
