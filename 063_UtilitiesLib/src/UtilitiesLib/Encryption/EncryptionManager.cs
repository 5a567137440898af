/*
 * Loads or creates an RSA key file and hands the key back either as key text, with or without
 * private parameters, or as a PEM public key whose DER bytes are assembled by hand. Both getters
 * generate and save a new key through KeyGenerators when the file is missing and reuse the stored
 * text otherwise, so the first call fixes the key that later calls see. GetPublicDHKey pairs with
 * the ECDH methods in KeyGenerators.
 */
using System.IO;
using System.Security;
using System.Security.Cryptography;
using UtilitiesLib.Extensions;

namespace UtilitiesLib.Encryption
{
    public class EncryptionManager
    {
        private const string s_RsaKeyFileExtension = ".ppk";
        private const string s_RsaKeyFileName = "PrivateKey";

        /// <summary>
        /// The stored text is loaded into RSACng and exported again, so includePrivateParameters
        /// false returns only the public part of the saved key.
        /// </summary>
        public static string GetRsaKey(bool includePrivateParameters, string filePath)
        {
            string key = string.Empty;

            // An existing directory is left as it is; filePath needs a directory component, since
            // an empty directory name is rejected here.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            if(!File.Exists(filePath))
            {
                key = KeyGenerators.GenerateRSAKey();
                File.WriteAllText(filePath, key);
            }
            else
            {
                key = File.ReadAllText(filePath);
            }

            using (var rsa = new RSACng())
            {
                rsa.FromXmlStringNetCore(key);

                return rsa.ToXmlStringNetCore(includePrivateParameters);
            }
        }

        /// <summary>
        /// Same load-or-create step as GetRsaKey on the same file format, but only the public
        /// modulus and exponent reach the output.
        /// </summary>
        public static string GetRsaKeyAsPEM(string filePath)
        {
            string key = string.Empty;

            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            if (!File.Exists(filePath))
            {
                key = KeyGenerators.GenerateRSAKey();
                File.WriteAllText(filePath, key);
            }
            else
            {
                key = File.ReadAllText(filePath);
            }

            using (var rsa = new RSACng())
            {
                rsa.FromXmlStringNetCore(key);

                return ExportPublicKeyAsPEM(rsa);
            }
        }

        /// <summary>
        /// Takes a private blob as made by KeyGenerators.GenerateDHCngKey and exports only its
        /// public half, which the other party passes as publicKey to
        /// KeyGenerators.GenerateDerivedKey.
        /// </summary>
        public static byte[] GetPublicDHKey(byte[] privateKey)
        {
            using var dh = new ECDiffieHellmanCng(CngKey.Import(privateKey, CngKeyBlobFormat.EccPrivateBlob));
            dh.KeyDerivationFunction =  ECDiffieHellmanKeyDerivationFunction.Hash;
            dh.HashAlgorithm = CngAlgorithm.Sha256;

            return dh.Key.Export(CngKeyBlobFormat.EccPublicBlob);
        }

        /// <summary>
        /// Builds SEQUENCE { SEQUENCE { OID, NULL }, BIT STRING { SEQUENCE { INTEGER, INTEGER } } }
        /// innermost first: each level goes to its own MemoryStream so its length is known before
        /// the parent writes it, then the bytes are base64-encoded between the PUBLIC KEY header
        /// and footer lines.
        /// </summary>
        private static string ExportPublicKeyAsPEM(RSACng csp)
        {
            string publicKey = string.Empty;

            var parameters = csp.ExportParameters(false);

            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);

                writer.Write((byte)0x30); // SEQUENCE
                using (var innerStream = new MemoryStream())
                {
                    var innerWriter = new BinaryWriter(innerStream);
                    innerWriter.Write((byte)0x30); // SEQUENCE
                    // 13 counts the contents that follow: OID tag and length (2), its 9 bytes,
                    // then NULL tag and zero length (2).
                    EncodeLength(innerWriter, 13);
                    innerWriter.Write((byte)0x06); // OBJECT IDENTIFIER
                    var rsaEncryptionOid = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01 };
                    EncodeLength(innerWriter, rsaEncryptionOid.Length);
                    innerWriter.Write(rsaEncryptionOid);
                    innerWriter.Write((byte)0x05); // NULL
                    EncodeLength(innerWriter, 0);
                    innerWriter.Write((byte)0x03); // BIT STRING
                    using (var bitStringStream = new MemoryStream())
                    {
                        var bitStringWriter = new BinaryWriter(bitStringStream);
                        bitStringWriter.Write((byte)0x00); // # of unused bits
                        bitStringWriter.Write((byte)0x30); // SEQUENCE
                        using (var paramsStream = new MemoryStream())
                        {
                            var paramsWriter = new BinaryWriter(paramsStream);
                            EncodeIntegerBigEndian(paramsWriter, parameters.Modulus, true); // Modulus
                            EncodeIntegerBigEndian(paramsWriter, parameters.Exponent, true); // Exponent

                            var paramsLength = (int)paramsStream.Length;
                            EncodeLength(bitStringWriter, paramsLength); // parameters length
                            // GetBuffer returns the whole backing array, which can be longer than
                            // the data written, so Length bounds each copy.
                            bitStringWriter.Write(paramsStream.GetBuffer(), 0, paramsLength); // parameters
                        }

                        var bitStringLength = (int)bitStringStream.Length;
                        EncodeLength(innerWriter, bitStringLength); // bit string length
                        innerWriter.Write(bitStringStream.GetBuffer(), 0, bitStringLength); // bit string
                    }

                    var length = (int)innerStream.Length;
                    EncodeLength(writer, length); // overall length
                    writer.Write(innerStream.GetBuffer(), 0, length); // bit string
                }

                var base64 = System.Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);

                publicKey = "-----BEGIN PUBLIC KEY-----" + System.Environment.NewLine;

                publicKey += base64;

                publicKey += System.Environment.NewLine + "-----END PUBLIC KEY-----";
            }

            return publicKey;
        }

        /// <summary>
        /// Short form below 128 is one byte; otherwise 0x80 ORed with the count of length bytes,
        /// then those bytes high first. For 270 (0x010E) the loop counts 2 bytes and writes 0x82,
        /// 0x01, 0x0E.
        /// </summary>
        private static void EncodeLength(BinaryWriter stream, int length)
        {
            if (length < 0) throw new System.ArgumentOutOfRangeException("length", "Length must be non-negative");
            if (length < 0x80)
            {
                // Short form
                stream.Write((byte)length);
            }
            else
            {
                // Long form
                var temp = length;
                var bytesRequired = 0;
                while (temp > 0)
                {
                    temp >>= 8;
                    bytesRequired++;
                }
                stream.Write((byte)(bytesRequired | 0x80));
                for (var i = bytesRequired - 1; i >= 0; i--)
                {
                    stream.Write((byte)(length >> (8 * i) & 0xff));
                }
            }
        }

        /// <summary>
        /// Drops leading zero bytes, and an empty or all-zero array becomes 02 01 00. Exponent
        /// bytes 01 00 01 give 02 03 01 00 01; a 256-byte modulus whose first byte is above 0x7F
        /// gets a 0x00 prepended so it is not read as negative, making length 257, written 82 01
        /// 01.
        /// </summary>
        private static void EncodeIntegerBigEndian(BinaryWriter stream, byte[] value, bool forceUnsigned = true)
        {
            stream.Write((byte)0x02); // INTEGER
            var prefixZeros = 0;
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] != 0) break;
                prefixZeros++;
            }
            if (value.Length - prefixZeros == 0)
            {
                EncodeLength(stream, 1);
                stream.Write((byte)0);
            }
            else
            {
                if (forceUnsigned && value[prefixZeros] > 0x7f)
                {
                    // Add a prefix zero to force unsigned if the MSB is 1
                    EncodeLength(stream, value.Length - prefixZeros + 1);
                    stream.Write((byte)0);
                }
                else
                {
                    EncodeLength(stream, value.Length - prefixZeros);
                }
                for (var i = prefixZeros; i < value.Length; i++)
                {
                    stream.Write(value[i]);
                }
            }
        }
    }
}
