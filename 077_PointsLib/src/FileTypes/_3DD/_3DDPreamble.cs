/*
 * Reads the four values that open a 3DD header and lists them as text, one tab-separated name and
 * value per line.
 */
using System.IO;

namespace PointsLib.FileTypes._3DD {
    internal class _3DDPreamble {
        #region Properties
        internal uint HeaderSize { get; private set; }

        internal ushort DateSetLen { get; private set; }

        internal byte ProtocolID { get; private set; }

        internal byte HeaderID { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Consumes exactly 8 bytes in this order: a 4-byte uint, a 2-byte ushort and two single
        /// bytes, little-endian as BinaryReader reads them. A shorter stream throws
        /// EndOfStreamException.
        /// </summary>
        internal _3DDPreamble(BinaryReader binary_reader) {
            this.HeaderSize = binary_reader.ReadUInt32();
            this.DateSetLen = binary_reader.ReadUInt16();
            this.ProtocolID = binary_reader.ReadByte();
            this.HeaderID = binary_reader.ReadByte();
        }
        #endregion

        #region ToString
        public override string ToString() {
            string text = "";
            text += "Header Preamble\n";
            text += "HeaderSize\t" + this.HeaderSize.ToString() + "\n";
            text += "DateSetLen\t" + this.DateSetLen.ToString() + "\n";
            text += "ProtocolID\t" + this.ProtocolID.ToString() + "\n";
            text += "HeaderID\t" + this.HeaderID.ToString() + "\n";
            return text;
        }
        #endregion
    }
}
