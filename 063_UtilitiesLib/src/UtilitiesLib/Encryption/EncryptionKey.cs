/*
 * Pairs key bytes with an optional salt, which stays null for random and ECDH-derived keys.
 */
namespace UtilitiesLib.Encryption
{
    public class EncryptionKey
    {
        public byte[] Key { get; }
        public byte[] Salt { get; }

        public EncryptionKey(byte[] key, byte[] salt)
        {
            Key = key;
            Salt = salt;
        }

        public EncryptionKey(byte[] key)
        {
            Key = key;
            Salt = null;
        }
    }
}
