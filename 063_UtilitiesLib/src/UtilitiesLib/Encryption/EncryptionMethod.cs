/*
 * Selects between AES and RSA encryption; AESEncryption is the default value.
 */
namespace UtilitiesLib.Encryption
{
    public enum EncryptionMethod
    {
        AESEncryption,
        RSAEncryption
    }
}
