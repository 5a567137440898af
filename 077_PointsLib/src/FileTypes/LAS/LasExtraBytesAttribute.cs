/*
 * Builds and serializes a LAS extra-bytes attribute descriptor: a fixed record holding a type
 * code, an options byte, a name, no-data/min/max slots, three scales, three offsets and a
 * description, which Serialize writes field by field. The generic subclass takes a name and a
 * mapping function that turns a point of type T into the attribute's bytes. DataByteSize records
 * how many bytes the chosen type takes. The Set methods change field values and switch on matching
 * bits in the options byte, which Serialize writes out unchanged.
 */
using System;
using System.IO;
using UtilitiesLib.Extensions;

namespace PointsLib.FileTypes.LAS
{
    /// <summary>
    /// Lets callers read DataByteSize and call Serialize without knowing the point type T.
    /// </summary>
    public abstract class LasExtraBytesAttribute
    {
        public abstract ushort DataByteSize { get; protected set; }
        public abstract byte[] Serialize();
    }

    public class LasExtraBytesAttribute<T> : LasExtraBytesAttribute where T : I3DCoordinate
    {
        public override ushort DataByteSize { get; protected set; }
        public Func<T, byte[]> PointDataMapping { get; private set; }

        /// <summary>
        /// Bit flags OR-ed into m_Options; for example, SetScale followed by SetOffset leaves
        /// m_Options at 0x08 | 0x10 = 0x18.
        /// </summary>
        private enum OptionsBitValues
        {
            NoDataSet = 0x1,
            MinValueSet = 0x2, 
            MaxValueSet = 0x4,
            ScaleSet = 0x8,
            OffsetSet = 0x10,
        }

        /// <summary>
        /// Fixed-length arrays give each field its width in the record; Serialize writes each array
        /// whole, so elements that were never filled go out as zeros.
        /// </summary>
        private char[] m_Reserved = new char[2];
        private byte m_DataType;
        private byte m_Options;
        private char[] m_Name = new char[32];
        private char[] m_Unused = new char[4];
        private byte[] m_NoData = new byte[24];
        private byte[] m_Min = new byte[24];
        private byte[] m_Max = new byte[24];
        private double[] m_Scale = new double[3];
        private double[] m_Offset = new double[3];
        private char[] m_Description = new char[32];

        /// <summary>
        /// Wraps a double-valued mapping so it yields the 8 bytes from BitConverter, which matches
        /// the 8 that ConvertTypeToByteSize gives DoubleType.
        /// </summary>
        public LasExtraBytesAttribute(string name, Func<T, double> pointdataMapping, string description = null)
        {
            // Default to double type
            Func<T, byte[]> x = pt => BitConverter.GetBytes(pointdataMapping(pt));
            CreateLasExtraBytesAttribute(ValidExtraByteTypes.DoubleType, name, x, description);
        }

        /// <summary>
        /// An unknown type throws inside ConvertTypeToByteSize after m_DataType is set but before
        /// the mapping, scale, name or description are touched.
        /// </summary>
        public void CreateLasExtraBytesAttribute(ValidExtraByteTypes type, string name, Func<T,byte[]> pointdataMapping, string description = null)
        {
            m_DataType = (byte)type;
            DataByteSize = ConvertTypeToByteSize(type);
            PointDataMapping = pointdataMapping;

            // Set default scale value to 1
            m_Scale[0] = m_Scale[1] = m_Scale[2] = 1.0;

            // Copies at most 32 elements of the name, so a longer name is cut and a shorter one
            // leaves '\0' padding; the description is handled the same way only when it is not
            // null. All three scales were just set to 1.0 without setting the ScaleSet bit.
            Array.Copy(name.GetBytes(), m_Name, Math.Min(name.Length, 32));
            if (description != null)
                Array.Copy(description.GetBytes(), m_Description, Math.Min(description.Length, 32));
        }
        public void SetNoData()
        {
            UpdateOptions(OptionsBitValues.NoDataSet);
            throw new NotImplementedException();
        }

        public void SetMinValue()
        {
            UpdateOptions(OptionsBitValues.MinValueSet);
            throw new NotImplementedException();
        }

        public void SetMaxValue()
        {
            UpdateOptions(OptionsBitValues.MaxValueSet);
            throw new NotImplementedException();
        }

        // Current version only allows for one scale double value to be specified for
        // all data attributes. Future version may specify arrays.
        public void SetScale(double value)
        {
            m_Scale[0] = value;
            UpdateOptions(OptionsBitValues.ScaleSet);
        }

        // Current version only allows for one offset double value to be specified for
        // all data attributes. Future version may specify arrays.
        public void SetOffset(double value)
        {
            m_Offset[0] = value;
            UpdateOptions(OptionsBitValues.OffsetSet);
        }

        /// <summary>
        /// Writes the fields in record order; with single-byte characters the total is
        /// 2+1+1+32+4+24+24+24+24+24+32 = 192 bytes, since char arrays pass through the writer's
        /// encoding (UTF-8 by default) and each '\0' pad becomes one byte.
        /// </summary>
        public override byte[] Serialize()
        {
            using (var ms = new MemoryStream())
            {
                using (var writer = new BinaryWriter(ms))
                {
                    writer.Write(m_Reserved);
                    writer.Write(m_DataType);
                    writer.Write(m_Options);
                    writer.Write(m_Name);
                    writer.Write(m_Unused);
                    writer.Write(m_NoData);
                    writer.Write(m_Min);
                    writer.Write(m_Max);

                    // BinaryWriter writes each double as 8 little-endian bytes, so the three
                    // scales take 24 bytes and the three offsets another 24.
                    foreach (var att in m_Scale)
                        writer.Write(att);

                    foreach (var att in m_Offset)
                        writer.Write(att);

                    writer.Write(m_Description);
                }

                // Called after the writer's using block has flushed and closed it;
                // MemoryStream.ToArray still returns the data after the stream is disposed.
                return ms.ToArray();
            }
        }

        private void UpdateOptions(OptionsBitValues option)
        {
            m_Options |= (byte)option;
        }

        /// <summary>
        /// Maps each supported type code to its byte width, e.g. UnsignedShort gives 2 and
        /// FloatType gives 4; any other value throws.
        /// </summary>
        private ushort ConvertTypeToByteSize(ValidExtraByteTypes type)
        {
            switch (type)
            {
                case ValidExtraByteTypes.ByteType:
                    return 1;
                case ValidExtraByteTypes.CharType:
                    return 1;
                case ValidExtraByteTypes.UnsignedShort:
                    return 2;
                case ValidExtraByteTypes.ShortType:
                    return 2;
                case ValidExtraByteTypes.UnsignedInt:
                    return 4;
                case ValidExtraByteTypes.IntType:
                    return 4;
                case ValidExtraByteTypes.UnsignedLong:
                    return 8;
                case ValidExtraByteTypes.LongType:
                    return 8;
                case ValidExtraByteTypes.FloatType:
                    return 4;
                case ValidExtraByteTypes.DoubleType:
                    return 8;
                default:
                    throw new Exception(String.Format("Invalid {0} type: {1}", nameof(ValidExtraByteTypes), type));
            }
        }
    }
}
