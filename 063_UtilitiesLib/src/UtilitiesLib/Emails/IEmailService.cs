/*
 * Read-only SMTP settings: host, port, SSL, delivery method, and default or username-and-password
 * credentials.
 */
using System.Net.Mail;

namespace UtilitiesLib.Emails
{
    public interface IEmailService
    {
        int Port { get; }
        string Host { get; }
        bool EnableSSL { get; }
        SmtpDeliveryMethod DeliveryMethod { get; }
        bool UseDefaultCredentials { get; }
        string Username { get; }
        string Password { get; }
    }
}
