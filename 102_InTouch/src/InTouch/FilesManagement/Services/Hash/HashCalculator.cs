/*
 * Computes SHA-1 digests of files or byte arrays as Base64 text, a URL-encoded form of that text,
 * and a Guid derived from the digest of a UTF-8 string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace InTouch.FilesManagement.Services.Hash
{
    internal class HashCalculator : IHashCalculator
    {
        public string ShaHashFromFile(string filePath)
        {
            var fileBytes = File.ReadAllBytes(filePath);
            return ShaHash(fileBytes);
        }

        public string ShaHash(byte[] bytes)
        {
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                var computedHashValue = sha1.ComputeHash(bytes);
                return Convert.ToBase64String(computedHashValue);
            }
        }
        
        /// <summary>
        /// URL-encoding turns the Base64 characters '+', '/' and '=' into escapes so the hash can
        /// sit in a URL.
        /// </summary>
        public string ShaHashEncoded(byte[] bytes) => HttpUtility.UrlEncode(ShaHash(bytes));

        public Guid ShaGuidFromWord(string word)
        {
            var bytes = Encoding.UTF8.GetBytes(word);
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                var computedHashValue = sha1.ComputeHash(bytes);
                // The 20-byte SHA-1 digest is cut to its first 16 bytes, the size a Guid needs, so
                // the same word always maps to the same Guid.
                Array.Resize(ref computedHashValue, 16);
                return new Guid(computedHashValue);
            }
        }
    }
}
