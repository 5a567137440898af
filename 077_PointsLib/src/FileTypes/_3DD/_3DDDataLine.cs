/*
 * Base for one parsed 3DD measurement record: every property throws _3DDInvaildFormatException
 * unless a subclass for the record layout overrides it, so reading a field the layout lacks fails
 * at once. ReadDataLine picks the subclass from the header's MeasIDMain and lets its constructor
 * consume the bytes.
 */
using System;
using MathsLib;
using System.IO;

namespace PointsLib.FileTypes._3DD
{
    internal abstract class _3DDDataLine
    {
        protected _3DDHeader _header;
        /// <summary>
        /// Set by subclass constructors after all fields are parsed; their ToString falls back to
        /// the default text while it is false.
        /// </summary>
        protected bool _string_flag;

        // Properties
        internal virtual double Range
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual Angle AngleOfPolygonWheel
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual Angle BeamPolarAngle
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual Angle FrameScanAngel
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual byte Intensity
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual byte Status
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual UInt16 TrueColorRed
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual UInt16 TrueColorGreen
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual UInt16 TrueColorBlue
        { get { throw new _3DDInvaildFormatException(); } }

        internal virtual UInt32 ShotSyncTimer
        { get { throw new _3DDInvaildFormatException(); } }

        // Constructor
        internal _3DDDataLine(_3DDHeader header)
        {
            _header = header;
        }

        // Static methods
        internal static _3DDDataLine ReadDataLine(BinaryReader binary_reader, _3DDHeader header)
        {
            // MeasIDMain 2 and 5 are the only layouts handled; any other value throws before a
            // byte is consumed.
            if (header.Main.MeasIDMain == 2)
            {
                return new _3DDDateLine2x(binary_reader, header);
            }
            else if (header.Main.MeasIDMain == 5)
            {
                return new _3DDDateLine5x(binary_reader, header);
            }
            else
            {
                throw new _3DDInvaildFormatException();
            }
        }

        // Methods
        internal abstract PointCloudRecord GetPointCloudRecord();
    }
}
