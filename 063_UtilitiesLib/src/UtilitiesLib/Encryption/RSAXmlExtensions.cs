using System.Security.Cryptography;

namespace UtilitiesLib.Encryption
{
    /// <summary>
    /// Reads and writes RSA keys in the XML key format.
    /// </summary>
    public static class RSAXmlExtensions
    {
        public static void FromXmlStringNetCore(this RSA rsa, string xmlString)
        {
            rsa.FromXmlString(xmlString);
        }

        public static string ToXmlStringNetCore(this RSA rsa, bool includePrivateParameters)
        {
            return rsa.ToXmlString(includePrivateParameters);
        }
    }
}
