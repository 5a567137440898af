/*
 * Computes SHA-1 digests returned as Base64 text; files are read whole into memory and strings are
 * encoded as UTF-8 before hashing. The 20-byte digest always encodes to 28 characters, ending in
 * one '='.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Files.Sdk.Services {
    internal class HashCalculator : IHashCalculator
    {
        public string ShaFromFile(string filePath) {
            var bytes = File.ReadAllBytes(filePath);
            return ShaFromBytes(bytes);
        }

        public string ShaFromBytes(byte[] bytes) {
            using var sha1 = new SHA1CryptoServiceProvider();
            return Convert.ToBase64String(sha1.ComputeHash(bytes));
        }

        public string ShaFromString(string content) {
            var bytes = Encoding.UTF8.GetBytes(content);
            return ShaFromBytes(bytes);
        }
    }
}
