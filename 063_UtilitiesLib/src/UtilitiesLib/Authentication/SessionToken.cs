using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UtilitiesLib.Encryption;

namespace UtilitiesLib.Authentication
{
    /// <summary>
    /// Holds a random session id plus an expiry that can be extended with ResetSessionExpiry.
    /// </summary>
    public class SessionToken
    {
        private DateTime m_TokenCreationTime;
        private DateTime m_TokenExpiryTime;

        /// <summary>
        /// A value that identifies whether the session has expired
        /// </summary>
        public bool IsSessionValid => m_TokenExpiryTime > DateTime.Now;

        /// <summary>
        /// The session ID of the client session
        /// </summary>
        public string SessionId { get; }

        /// <summary>
        /// The stored user GUID said in the session instance
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// Store user public key
        /// </summary>
        public string PublicKey { get; set; }

        /// <summary>
        /// Stores client shared key
        /// </summary>
        public EncryptionKey SharedKey { get; set; }

        /// <summary>
        /// constructor takes a user id as an argument
        /// this is because after the user authentication system is validated we store the GUID
        /// for the user authentication process.
        /// </summary>
        /// <param name="guid">
        /// The associated Global Unique Identifier (GUID) for the user credentials present in the active directory database
        /// </param>
        public SessionToken(Guid guid, double timeout)
        {
            m_TokenCreationTime = DateTime.Now;
            // The timeout is in minutes; 30 gives an expiry 30 minutes after creation. A value of
            // zero or less makes the token invalid immediately.
            m_TokenExpiryTime = m_TokenCreationTime.AddMinutes(timeout);

            UserId = guid;
            PublicKey = string.Empty;

            var userGuidStr = guid.ToString();
            var creationTimeStr = m_TokenCreationTime.ToString("yyyyMMdd-HHmmss.fff");

            // Because 32 random bytes are appended, two tokens for the same user created in the
            // same millisecond still get different ids.
            var rawToken = Encoding.UTF8.GetBytes(userGuidStr + creationTimeStr);
            var randomBytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            var sha256Data = SHA256.Create().ComputeHash(rawToken.Concat(randomBytes).ToArray());

            // A 32-byte SHA-256 hash written as lowercase hex gives a 64-character id.
            SessionId = string.Concat(sha256Data.Select(item => item.ToString("x2")));
        }

        public void ResetSessionExpiry(double timeout)
        {
            // Only the expiry is moved; SessionId stays the same.
            m_TokenCreationTime = DateTime.Now;
            m_TokenExpiryTime = m_TokenCreationTime.AddMinutes(timeout);
        }
    }
}
