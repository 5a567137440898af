/*
 * Builds the header object for 3DP binary files at a given format version. Version 0 has no header
 * bytes. Versions 1 and 2 share a header that holds only a creation time.
 */
using System;
using System.IO;
using UtilitiesLib.Extensions;

namespace PointsLib.FileTypes.ThreeDP
{
    public class ThreeDPHeader
        : IThreeDPHeader
    {
        public int Version { get; private set; }

        public DateTime? CreationTime { get; private set; }

        private ThreeDPHeader() { }

        public static IThreeDPHeader ReadVersion0(BinaryReader binary_reader)
        {
            var header = new ThreeDPHeader();
            header.Version = 0;
            // Version 0 has no header, so the stream is moved back to byte 0 and point data is
            // read from the start.
            binary_reader.BaseStream.Seek(offset: 0, origin: SeekOrigin.Begin);
            return header;
        }

        public static IThreeDPHeader ReadVersion1(BinaryReader binary_reader)
        {
            var header = ReadVersion1Header(binary_reader);
            header.Version = 1;
            return header;
        }

        public static IThreeDPHeader ReadVersion2(BinaryReader binary_reader)
        {
            var header = ReadVersion1Header(binary_reader);
            header.Version = 2;
            return header;
        }

        /// <summary>
        /// Reads one Int64 from the current position and decodes it with DateTime.FromBinary. The
        /// caller must have the stream placed at the header.
        /// </summary>
        private static ThreeDPHeader ReadVersion1Header(BinaryReader binaryReader)
        {
            return new ThreeDPHeader
            {
                CreationTime = DateTime.FromBinary(binaryReader.ReadInt64())
            };
        }
    }
}
