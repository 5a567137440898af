/*
 * Sends mail through an SmtpClient that is configured once from an IEmailService. It holds a
 * current EmailMessage, which callers fill through Email and send with the parameterless Send;
 * that Send then replaces it with an empty message, while the other Send overloads leave it
 * untouched. Test first probes the server with a raw TCP SMTP greeting exchange, then tries a real
 * send, and reports any failure as text instead of throwing.
 */
using System.Net;
using System.Net.Mail;
using Utilities.Extensions;

namespace UtilitiesLib.Emails
{
    public class Emailer
    {
        private SmtpClient m_TheClient;
        private EmailMessage m_CurrentMessage;

        public EmailMessage Email => m_CurrentMessage;

        public Emailer(IEmailService service)
        {
            m_TheClient = new SmtpClient();
            m_TheClient.Port = service.Port;
            m_TheClient.Host = service.Host;
            m_TheClient.EnableSsl = service.EnableSSL;
            m_TheClient.DeliveryMethod = service.DeliveryMethod;
            // 10000 ms, that is ten seconds, for each synchronous send.
            m_TheClient.Timeout = 10000;
            m_TheClient.Credentials = new NetworkCredential(service.Username, service.Password);
            m_CurrentMessage = new EmailMessage();
        }

        public void Send()
        {
            m_TheClient.Send(m_CurrentMessage.Get());
            // The message is replaced only after Send returns; if sending throws, the same message
            // stays in place for a retry.
            m_CurrentMessage = new EmailMessage();
        }

        public void Send(MailMessage message)
        {
            m_TheClient.Send(message);
        }

        public void Send(EmailMessage message)
        {
            m_TheClient.Send(message.Get());
        }

        /// <summary>
        /// Returns true with an empty error only when both the probe and the send succeed. The
        /// message sent is testMessage, not the current Email.
        /// </summary>
        public bool Test(EmailMessage testMessage, out string error)
        {
            error = string.Empty;

            // check connection on smtp port
            if (!TestConnection())
            {
                error = "Cannot contact email server.";
                return false;
            }

            // try send the email
            try
            {
                m_TheClient.Send(testMessage.Get());
            }
            catch (SmtpException)
            {
                // An SmtpException gets a fixed message because the server was reachable; any
                // other exception passes its own message back.
                error = "Connection to server successful but could not send email.";
                return false;
            }
            catch (System.Exception ex)
            {
                error = ex.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Test the connection to the email server
        /// </summary>
        public bool TestConnection()
        {
            string serverName = m_TheClient.Host;
            int port = m_TheClient.Port;
            IPEndPoint endPoint;
            try
            {
                // Only the first resolved address is used; a failed lookup returns false instead
                // of throwing.
                endPoint = new IPEndPoint(Dns.GetHostEntry(serverName).AddressList[0], port);
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
            using (System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(endPoint.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
            {
                var result = socket.BeginConnect(endPoint, null, null);
                // Waits up to 3000 ms for the connection; on timeout the socket is closed and the
                // probe fails.
                var success = result.AsyncWaitHandle.WaitOne(3000, true);
                if (!success)
                {
                    socket.Close();
                    return false;
                }

                // 220 is the greeting code an SMTP server sends once a client has connected.
                if (!socket.CheckResponse(220))
                    return false;

                //Now send message

                socket.SendData(string.Format("HELO {0}\r\n", Dns.GetHostName()));

                // 250 is the SMTP success reply to HELO, which is sent with this machine's host
                // name.
                if (!socket.CheckResponse(250))
                    return false;

                return true;
            }
        }
    }
}
