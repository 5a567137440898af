/*
 * Parses one 3DD measurement of layout 2 straight from the reader in its constructor: a 3-byte
 * range, a 3-byte polygon wheel angle, a 3-byte frame scan angle, an intensity byte, a status byte
 * and, when the header's MeasIDSub is 1, three 16-bit colour values, so each record takes 11 or 17
 * bytes. Raw counts are scaled by the header's RangeUnit and AngleUnit, and angles are built in
 * grads. GetPointCloudRecord turns range, beam polar angle and frame scan angle into a Cartesian
 * record.
 */
using System;
using MathsLib;
using System.IO;

namespace PointsLib.FileTypes._3DD
{
    internal class _3DDDateLine2x : _3DDDataLine
    {
        private double _range;
        private Angle _angle_of_polygon_wheel;
        private Angle _beam_polar_angle;
        private Angle _frame_scan_angle;
        private byte _intensty;
        private byte _status;
        private UInt16 _red;
        private UInt16 _green;
        private UInt16 _blue;

        // Properties
        internal override double Range
        {
            get { return _range; }
        }

        internal override Angle AngleOfPolygonWheel
        {
            get { return _angle_of_polygon_wheel; }
        }

        internal override Angle BeamPolarAngle
        {
            get { return _beam_polar_angle; }
        }

        internal override Angle FrameScanAngel
        {
            get { return _frame_scan_angle; }
        }

        internal override byte Intensity
        {
            get { return _intensty; }
        }

        internal override byte Status
        {
            get { return _status; }
        }

        internal override UInt16 TrueColorRed
        {
            // Colour is read only when MeasIDSub is 1, so the colour getters throw otherwise
            // rather than return unset zeros.
            get { if (_header.Main.MeasIDSub == 1) { return _red; } else { throw new _3DDInvaildFormatException(); } }
        }

        internal override UInt16 TrueColorGreen
        {
            get { if (_header.Main.MeasIDSub == 1) { return _green; } else { throw new _3DDInvaildFormatException(); } }
        }

        internal override UInt16 TrueColorBlue
        {
            get { if (_header.Main.MeasIDSub == 1) { return _blue; } else { throw new _3DDInvaildFormatException(); } }
        }

        internal _3DDDateLine2x(BinaryReader binary_reader, _3DDHeader header)
            : base(header)
        {
            // Range
            byte[] range_byte = binary_reader.ReadBytes(3);
            // Three bytes form an unsigned count, low byte first; bytes 0x10, 0x00, 0x01 give 16 +
            // 0 + 65536 = 65552, times RangeUnit.
            _range = _header.Parameters.RangeUnit * (range_byte[0] + range_byte[1] * 256.0 + range_byte[2] * 65536.0);

            // Angle of polygon wheel
            byte[] angle_byte = binary_reader.ReadBytes(3);
            int angle = angle_byte[0] + angle_byte[1] * 256 + angle_byte[2] * 65536;
            // The wheel count times AngleUnit is taken as grads, 400 per turn.
            _angle_of_polygon_wheel = Angle.CreateFromGrad((double)angle * _header.Parameters.AngleUnit);

            // Beam polar angle
            if (_header.Parameters.PolarAngleID == 0)
            {
                // With PolarAngleID 0 the beam polar angle is the wheel angle itself.
                _beam_polar_angle = Angle.CreateFromGrad((double)angle * _header.Parameters.AngleUnit);
            }
            else if (_header.Parameters.PolarAngleID > 0)
            {
                // With a positive PolarAngleID the count is folded into one period of 400 /
                // AngleUnit / PolarAngleID counts around zero and doubled. With AngleUnit 0.01 and
                // ID 4 the period is 10000: count 12000 leaves 2000, giving 2 × 2000 × 0.01 = 40
                // grads, while 17000 rounds to the nearer multiple 20000 and leaves -3000, giving
                // -60 grads.
                _beam_polar_angle = Angle.CreateFromGrad(2 * Math.IEEERemainder(angle, 400f / _header.Parameters.AngleUnit / _header.Parameters.PolarAngleID) * _header.Parameters.AngleUnit);
            }
            else
            {
                // A negative ID stops parsing with FileFormatException.
                throw new FileFormatException();
            }

            // Frame scan angel
            byte[] frame_angle_byte = binary_reader.ReadBytes(3);
            // All terms are int, which holds the largest three-byte count, 16777215, without
            // overflow.
            double frame_angle = (frame_angle_byte[0] + frame_angle_byte[1] * 256 + frame_angle_byte[2] * 65536) * _header.Parameters.AngleUnit;
            _frame_scan_angle = Angle.CreateFromGrad(frame_angle);

            // Intensty
            _intensty = binary_reader.ReadByte();

            // Status
            _status = binary_reader.ReadByte();

            // True color
            if (_header.Main.MeasIDSub == 1)
            {
                // Each colour is two bytes, low byte first; C# evaluates the left read first, so
                // 0x34 then 0x12 gives 0x1234 = 4660.
                _red = Convert.ToUInt16(binary_reader.ReadByte() + binary_reader.ReadByte() * 256);
                _green = Convert.ToUInt16(binary_reader.ReadByte() + binary_reader.ReadByte() * 256);
                _blue = Convert.ToUInt16(binary_reader.ReadByte() + binary_reader.ReadByte() * 256);
            }

            _string_flag = true;
        }

        internal override PointCloudRecord GetPointCloudRecord()
        {
            // The wheel angle plays no part in the point; only range, beam polar angle and frame
            // scan angle do.
            I3DCoordinate point_3d = CoordinateFactory.Create3DSphericalPolar(Range, _beam_polar_angle, _frame_scan_angle);

            PointCloudRecord point = new PointCloudRecord(point_3d.X, point_3d.Y, point_3d.Z);
            // The time is the clock when this method runs, not a value from the file.
            point.Time = DateTime.Now;

            return point;
        }

        public override string ToString()
        {
            if (_string_flag)
            {
                string informationString;

                informationString = "Range\t" + _range.ToString() + "m\n";
                informationString += "AngleOfPolygonWheel\t" + _angle_of_polygon_wheel.InDegrees.ToString() + "Deg\n";
                informationString += "BeamPolarAngle\t" + _beam_polar_angle.InDegrees.ToString() + "Deg\n";
                informationString += "FrameScanAngel\t" + _frame_scan_angle.InDegrees.ToString() + "Deg\n";
                // Printed in binary, padded to at least four digits, so intensity 5 shows as 0101.
                informationString += "Intensity\t" + Convert.ToString(_intensty, 2).PadLeft(4, '0') + "\n";
                informationString += "Status\t" + Convert.ToString(_status, 2) + "\n";
                if (_header.Main.MeasIDSub == 1)
                {
                    informationString += "TrueColorRed\t" + _red.ToString() + "\n";
                    informationString += "TrueColorGreen\t" + _green.ToString() + "\n";
                    informationString += "TrueColorBlue\t" + _blue.ToString() + "\n";
                }

                return informationString.ToString();
            }
            else
            {
                return base.ToString();
            }
        }
    }
}
