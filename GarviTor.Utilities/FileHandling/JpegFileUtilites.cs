using System;
using System.IO;

namespace GarviTor.Utilities.FileHandling
{
    public static class JpegFileUtilites
    {
        /// <summary>
        /// True when the file starts with the JPEG start-of-image marker FF D8 FF.
        /// </summary>
        public static bool HasJpegHeader(string filePath)
        {
            return FileSignature.StartsWith(filePath, new byte[] { 0xFF, 0xD8, 0xFF });
        }
    }

    public static class PngFileUtilites
    {
        /// <summary>
        /// True when the file starts with the eight-byte PNG signature.
        /// </summary>
        public static bool HasPngHeader(string filePath)
        {
            return FileSignature.StartsWith(filePath, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        }
    }

    internal static class FileSignature
    {
        internal static bool StartsWith(string filePath, byte[] signature)
        {
            try
            {
                using (var stream = File.OpenRead(filePath))
                {
                    var header = new byte[signature.Length];
                    return stream.Read(header, 0, header.Length) == header.Length && header.AsSpan().SequenceEqual(signature);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
