/*
 * Parses the main block of a 3DD header, which follows the preamble and is supported only when the
 * preamble's HeaderID is 10; any other ID throws NotImplementedException. It reads eleven
 * little-endian fields in a fixed order, 18 bytes in all, whose values steer the rest of parsing:
 * the measurement count per line, the record layout, trailer presence and the parameter block
 * type.
 */
using System;
using System.IO;

namespace PointsLib.FileTypes._3DD
{
    internal class _3DDMain10
    {
        // Properties
        internal UInt16 MeasOffset { get; private set; }
        internal UInt16 MeasSize { get; private set; }
        internal UInt16 MeasCount { get; private set; }
        internal byte LeadLnIDMain { get; private set; }
        internal UInt16 LeadLnIDSub { get; private set; }
        internal byte MeasIDMain { get; private set; }
        internal UInt16 MeasIDSub { get; private set; }
        internal byte TrailerIDMain { get; private set; }
        internal UInt16 TrailerIDSub { get; private set; }
        internal byte ParameterIDMain { get; private set; }
        internal UInt16 ParameterIDSub { get; private set; }

        internal _3DDMain10(BinaryReader binary_reader, byte headerID)
        {
            if (headerID == 10)
            {
                MeasOffset = binary_reader.ReadUInt16();
                MeasSize = binary_reader.ReadUInt16();
                // The number of measurement records the laser file reads per scan line.
                MeasCount = binary_reader.ReadUInt16();
                LeadLnIDMain = binary_reader.ReadByte();
                LeadLnIDSub = binary_reader.ReadUInt16();
                // Selects the record layout; 2 and 5 are parsed, other values are rejected when
                // records are read.
                MeasIDMain = binary_reader.ReadByte();
                // A value of 1 adds colour bytes to layout 2 records or timer bytes to layout 5
                // records.
                MeasIDSub = binary_reader.ReadUInt16();
                // Zero in both trailer IDs tells the reader that scan lines have no trailer.
                TrailerIDMain = binary_reader.ReadByte();
                TrailerIDSub = binary_reader.ReadUInt16();
                // These two pick the parameters parser in _3DDHeader.
                ParameterIDMain = binary_reader.ReadByte();
                ParameterIDSub = binary_reader.ReadUInt16();
            }
            else
            {
                throw new NotImplementedException("For this HeaderID");
            }
        }

        /// <summary>
        /// Lists each field as a tab-separated name and value, one per line.
        /// </summary>
        public override string ToString()
        {
            string out_string;
            out_string = "";
            out_string += "Header Main (of type)\n";
            out_string += "MeasOffset\t" + MeasOffset.ToString() + "\n";
            out_string += "MeasSize\t" + MeasSize.ToString() + "\n";
            out_string += "MeasCount\t" + MeasCount.ToString() + "\n";
            out_string += "LeadLnIDMain\t" + LeadLnIDMain.ToString() + "\n";
            out_string += "LeadLnIDSub\t" + LeadLnIDSub.ToString() + "\n";
            out_string += "MeasIDMain\t" + MeasIDMain.ToString() + "\n";
            out_string += "MeasIDSub\t" + MeasIDSub.ToString() + "\n";
            out_string += "TrailerIDMain\t" + TrailerIDMain.ToString() + "\n";
            out_string += "TrailerIDSub\t" + TrailerIDSub.ToString() + "\n";
            out_string += "ParameterIDMain\t" + ParameterIDMain.ToString() + "\n";
            out_string += "ParameterIDSub\t" + ParameterIDSub.ToString() + "\n";

            return out_string;
        }
    }
}
