/*
 * Produces key material for the encryption helpers: random AES keys, PBKDF2 passphrase keys (3000
 * iterations) paired with their 16-byte salt, 2048-bit RSA key text, and ECDH P-521 blobs.
 * Encrypting uses a fresh random salt; decrypting reads it back from the front of the ciphertext,
 * so the same passphrase yields the same key.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UtilitiesLib.Extensions;

namespace UtilitiesLib.Encryption
{
    public static class KeyGenerators
    {
        private const int s_DefaultKeySizeInBits = 256;
        private const int s_SaltSizeInBytes = 16;

        public static EncryptionKey GenerateRandomKey(int keysize = s_DefaultKeySizeInBits)
        {
            // keysize is in bits; 256 gives 32 bytes, and a size not divisible by 8 is rounded
            // down.
            byte[] key = new byte[keysize/8];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(key);
            }

            return new EncryptionKey(key);

        }

        public static EncryptionKey GeneratePBEKey(string passphrase, int keysize = s_DefaultKeySizeInBits)
        {
            byte[] salt = new byte[s_SaltSizeInBytes];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }

            return new EncryptionKey(new Rfc2898DeriveBytes(passphrase, salt, 3000).GetBytes(keysize/8), salt);
        }

        public static EncryptionKey GeneratePBEKey(string passphrase, string cipherText, int keysize = s_DefaultKeySizeInBits)
        {

            byte[] salt = new byte[s_SaltSizeInBytes];
            // The salt is taken from the start of the decoded ciphertext, where AES encryption
            // with a salted key writes it ahead of the IV.
            using (MemoryStream inputStream = new MemoryStream(System.Convert.FromBase64String(cipherText)))
            {
                inputStream.Read(salt, 0, salt.Length);
            }

            return GeneratePBEKey(passphrase, salt, keysize);
        }

        public static EncryptionKey GeneratePBEKey(string passphrase, byte[] salt, int keysize = s_DefaultKeySizeInBits)
        {
            return new EncryptionKey(new Rfc2898DeriveBytes(passphrase, salt, 3000).GetBytes(keysize / 8), salt);
        }

        public static string GenerateRSAKey()
        {
            using (RSACng rsaCsp = new RSACng(2048))
            {
                return rsaCsp.ToXmlStringNetCore(true);
            }
        }

        public static byte[] GenerateDHCngKey()
        {
            // Size 521 selects the P-521 curve; the exported private blob is what GetPublicDHKey
            // and GenerateDerivedKey import.
            using var ecdh = new ECDiffieHellmanCng(521);
            ecdh.KeyDerivationFunction = ECDiffieHellmanKeyDerivationFunction.Hash;
            ecdh.HashAlgorithm = CngAlgorithm.Sha256;

            return ecdh.Key.Export(CngKeyBlobFormat.EccPrivateBlob);
        }

        public static EncryptionKey GenerateDerivedKey(byte[] privateKey, byte[] publicKey)
        {
            using var ecdh = new ECDiffieHellmanCng(CngKey.Import(privateKey, CngKeyBlobFormat.EccPrivateBlob));
            ecdh.KeyDerivationFunction = ECDiffieHellmanKeyDerivationFunction.Hash;
            ecdh.HashAlgorithm = CngAlgorithm.Sha256;

            // With the Hash KDF and SHA-256 the result is a 32-byte key, and each side gets the
            // same bytes from its own private blob and the other's public blob; Salt stays null.
            return new EncryptionKey(ecdh.DeriveKeyMaterial(CngKey.Import(publicKey, CngKeyBlobFormat.EccPublicBlob)));
        }
    }
}
