using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UtilitiesLib;
using UtilitiesLib.Extensions;

namespace UtilitiesLib.Encryption
{
    /// <summary>
    /// Based on examples provided here
    /// https://msdn.microsoft.com/en-us/library/system.security.cryptography.aesmanaged.aspx 
    /// </summary>
    public static class EncryptionMethods
    {
        /// <summary>
        /// Use this when a single message needs to be encrypted using a random key
        /// This prepends the random PBKDF2 salt to the cipherText data to allow
        /// the PBKDF2 key to be regenerated again with the passPhrase. Then we read
        /// the AES Initialisation Vector which was also saved with the message.
        /// </summary>
        public static string Encrypt(EncryptionMethod encryptionMethod, string plainText, out EncryptionKey newKey)
        {
            // The key has no salt, so the output is the IV followed by the ciphertext, and the key
            // must be kept to decrypt.
            newKey = KeyGenerators.GenerateRandomKey(256);

            return Encrypt(encryptionMethod,
                           plainText,
                           newKey);
        }

        /// <summary>
        /// Use this when more than one message needs to be encrypted with the same passPhrase
        /// This prepends the random PBKDF2 salt to the cipherText data to allow
        /// the PBKDF2 key to be regenerated again with the passPhrase. Then we read
        /// the AES Initialisation Vector which was also saved with the message.
        /// </summary>
        public static string Encrypt(EncryptionMethod encryptionMethod, string plainText, string passPhrase)
        {
            // A new random salt is drawn on every call, so the same text and passphrase give
            // different output each time.
            var key = KeyGenerators.GeneratePBEKey(passPhrase, 256);

            return Encrypt(encryptionMethod,
                           plainText,
                           key);
        }

        public static string Encrypt(EncryptionMethod encryptionMethod, string plainText, EncryptionKey key)
        {
            switch (encryptionMethod)
            {
                case EncryptionMethod.AESEncryption:
                    return AESEncryption(plainText, key);
                default:
                    throw new CryptographicException("Invalid Encryption Method");
            }
        }

        public static string Decrypt(EncryptionMethod encryptionMethod, string cipherText, string passPhrase)
        {
            // The salt is read back from the first 16 bytes of the ciphertext, so this works only
            // with passphrase-encrypted output.
            var key = KeyGenerators.GeneratePBEKey(passPhrase, cipherText, 256);

            return Decrypt(encryptionMethod,
                           cipherText,
                           key);
        }

        public static string Decrypt(EncryptionMethod encryptionMethod, string cipherText, EncryptionKey key)
        {
            switch (encryptionMethod)
            {
                case EncryptionMethod.AESEncryption:
                    return AESDecryption(cipherText, key);
                default:
                    throw new CryptographicException("Unknown Encryption Method");
            }
        }

        private static string AESEncryption(string plainText, EncryptionKey key)
        {
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException(nameof(plainText));
            if (key.Key == null || key.Key.Length == 0)
                throw new ArgumentNullException(nameof(key));

            byte[] encrypted;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key.Key;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream outputStream = new MemoryStream())
                {
                    // Output layout is [salt][16-byte IV][ciphertext] when a salt is present,
                    // otherwise [IV][ciphertext]; decryption must use the same layout.
                    if (key.Salt != null)
                    {
                        outputStream.Write(key.Salt, 0, key.Salt.Length);
                        outputStream.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                    }
                    else
                    {
                        outputStream.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                    }

                    using (CryptoStream csEncrypt = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }

                        // This is read inside the CryptoStream block, after the StreamWriter has
                        // been disposed; disposing the writer flushes the final padded block.
                        encrypted = outputStream.ToArray();
                    }

                }
            }

            // Return the encrypted bytes from the memory stream.
            return Convert.ToBase64String(encrypted);
        }

        private static string AESDecryption(string cipherText, EncryptionKey key)
        {
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException(nameof(cipherText));
            if (key.Key == null || key.Key.Length == 0)
                throw new ArgumentNullException(nameof(key));

            string plaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key.Key;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;

                // Create the streams used for decryption.
                using (MemoryStream inputStream = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    // The salt bytes are only skipped here. The key passed in must already have
                    // been derived from that salt.
                    if (key.Salt != null)
                    {
                        byte[] salt = new byte[key.Salt.Length];
                        inputStream.Read(salt, 0, salt.Length);
                    }

                    // 16 bytes is the AES block size and matches the IV written at encryption.
                    byte[] IV = new byte[16];
                    inputStream.Read(IV, 0, IV.Length);
                    aesAlg.IV = IV;

                    // Create a decryptor to perform the stream transform.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    using (CryptoStream csDecrypt = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plaintext;
        }

        public static string RSAEncrypt(string plainText, string publicKey)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));
            if (string.IsNullOrEmpty(publicKey))
                throw new ArgumentNullException(nameof(publicKey));

            string encrypted;

            using (RSACng rsa = new RSACng())
            {
                rsa.FromXmlStringNetCore(publicKey);
                // Encoding.Default differs between platforms, so the decrypting side has to use
                // the same default encoding. OAEP-SHA256 with a 2048-bit key limits the input to
                // 190 bytes.
                encrypted = Convert.ToBase64String(rsa.Encrypt(Encoding.Default.GetBytes(plainText),
                                                               padding: RSAEncryptionPadding.OaepSHA256));
            }

            return encrypted;
        }

        public static string RSADecrypt(string cipherText, string privateKey)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(nameof(cipherText));
            if (string.IsNullOrEmpty(privateKey))
                throw new ArgumentNullException(nameof(privateKey));

            string decrypted;

            using (RSACng rsa = new RSACng())
            {
                rsa.FromXmlStringNetCore(privateKey);
                decrypted = Encoding.Default.GetString(rsa.Decrypt(Convert.FromBase64String(cipherText), RSAEncryptionPadding.OaepSHA256));
            }

            return decrypted;
        }
    }
}
