/*
 * Parses one 3DD measurement of layout 5 in its constructor: a 3-byte range, a 3-byte polygon
 * wheel angle, a 3-byte frame scan angle, an intensity byte, a status byte and, when the header's
 * MeasIDSub is 1, a 3-byte shot sync timer, so a record spans 11 or 14 bytes. Counts are scaled by
 * the header's RangeUnit and AngleUnit, and angles are built in grads. GetPointCloudRecord and
 * ToString follow the layout 2 class, with the timer in place of colour.
 */
using System;
using MathsLib;
using System.IO;

namespace PointsLib.FileTypes._3DD
{
    internal class _3DDDateLine5x : _3DDDataLine
    {
        private double _range;
        private Angle _angle_of_polygon_wheel;
        private Angle _beam_polar_angle;
        private Angle _frame_scan_angle;
        private byte _intensty;
        private byte _status;
        private UInt32 _shot_sync_timer;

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

        internal override UInt32 ShotSyncTimer
        {
            // The timer is read only when MeasIDSub is 1, so otherwise the getter throws instead
            // of returning an unset zero.
            get { if (_header.Main.MeasIDSub == 1) { return _shot_sync_timer; } else { throw new _3DDInvaildFormatException(); } }
        }

        internal _3DDDateLine5x(BinaryReader binary_reader, _3DDHeader header)
            : base(header)
        {
            // Range
            byte[] range_byte = binary_reader.ReadBytes(3);
            // Unsigned three-byte count, low byte first, times RangeUnit; bytes 0x00, 0x02, 0x00
            // give 512 × RangeUnit.
            _range = _header.Parameters.RangeUnit * (range_byte[0] + range_byte[1] * 256.0 + range_byte[2] * 65536.0);

            // Angle of polygon wheel
            byte[] angle_byte = binary_reader.ReadBytes(3);
            int angle = angle_byte[0] + angle_byte[1] * 256 + angle_byte[2] * 65536;
            _angle_of_polygon_wheel = Angle.CreateFromGrad((double)angle * _header.Parameters.AngleUnit);

            // Beam polar angle
            if (_header.Parameters.PolarAngleID == 0)
            {
                // With PolarAngleID 0 the beam polar angle equals the wheel angle.
                _beam_polar_angle = Angle.CreateFromGrad((double)angle * _header.Parameters.AngleUnit);
            }
            else if (_header.Parameters.PolarAngleID > 0)
            {
                // A positive ID folds the count with IEEERemainder into one period of 400 /
                // AngleUnit / PolarAngleID counts around zero, then doubles it; with AngleUnit
                // 0.01 and ID 4 the period is 10000, and count 4000 gives 2 × 4000 × 0.01 = 80
                // grads.
                _beam_polar_angle = Angle.CreateFromGrad(2 * Math.IEEERemainder(angle, 400f / _header.Parameters.AngleUnit / _header.Parameters.PolarAngleID) * _header.Parameters.AngleUnit);
            }
            else
            {
                throw new FileFormatException();
            }

            // Frame scan angel
            byte[] frame_angle_byte = binary_reader.ReadBytes(3);
            // Same low-byte-first three-byte count as the range, scaled by AngleUnit into grads.
            double frame_angle = (frame_angle_byte[0] + frame_angle_byte[1] * 256.0 + frame_angle_byte[2] * 65536.0) * _header.Parameters.AngleUnit;
            _frame_scan_angle = Angle.CreateFromGrad(frame_angle);

            // Intensty
            _intensty = binary_reader.ReadByte();

            // Status
            _status = binary_reader.ReadByte();

            // Shot sync timer
            if (_header.Main.MeasIDSub == 1)
            {
                // Three bytes, low first, read left to right; bytes 1, 2, 0 give 1 + 512 = 513.
                _shot_sync_timer = Convert.ToUInt32(binary_reader.ReadByte() + binary_reader.ReadByte() * 256 + binary_reader.ReadByte() * 65536);
            }

            _string_flag = true;
        }

        internal override PointCloudRecord GetPointCloudRecord()
        {
            // Only range, beam polar angle and frame scan angle shape the point; the wheel angle
            // and timer are dropped.
            I3DCoordinate point_3d = CoordinateFactory.Create3DSphericalPolar(Range, _beam_polar_angle, _frame_scan_angle);

            PointCloudRecord point = new PointCloudRecord(point_3d.X, point_3d.Y, point_3d.Z);
            // Stamped with the current clock, not a time from the file.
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
                informationString += "Intensity\t" + Convert.ToString(_intensty, 2).PadLeft(4, '0') + "\n";
                informationString += "Status\t" + Convert.ToString(_status, 2) + "\n";
                if (_header.Main.MeasIDSub == 1)
                {
                    // The timer is listed only when it was read.
                    informationString += "ShotSyncTimer\t" + _shot_sync_timer.ToString() + "\n";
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
