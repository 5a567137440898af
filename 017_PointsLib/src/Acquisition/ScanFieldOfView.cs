/*
 * Holds a scanner field of view as vertical and horizontal start and end angles plus step
 * increments, checked once in the constructor and read-only to callers. Angles are kept in private
 * double fields for data contract serialisation, and the public Angle properties convert to and
 * from those doubles on each get and set. The increments serialise through their own properties.
 */
using MathsLib;
using System;
using System.Runtime.Serialization;
using PointsLib.Localisation;

namespace PointsLib.Acquisition
{
    [DataContract]
    public sealed class ScanFieldOfView
    {
        [DataMember(Name = "StartVertical")]
        private double _start_vertical;
        [DataMember(Name = "EndVertical")]
        private double _end_vertical;
        [DataMember(Name = "StartHorizontal")]
        private double _start_horizontal;
        [DataMember(Name = "EndHorizontal")]
        private double _end_horizontal;

        public Angle StartVertical { get { return _start_vertical; } private set { _start_vertical = value; } }
        public Angle EndVertical { get { return _end_vertical; } private set { _end_vertical = value; } }
        /// <summary>
        /// The data member name fixes the serialised key, so renaming it would leave previously
        /// serialised increments unread.
        /// </summary>
        [DataMember(Name = "VerticalIncriment")]
        public double VerticalIncrement { get; private set; }

        public Angle StartHorizontal { get { return _start_horizontal; } private set { _start_horizontal = value; } }
        public Angle EndHorizontal { get { return _end_horizontal; } private set { _end_horizontal = value; } }
        [DataMember(Name = "HorizontalIncrement")]
        public double HorizontalIncrement { get; private set; }

        public ScanFieldOfView(
            Angle start_vertical, Angle end_vertical, double vertical_incr,
            Angle start_horizontal, Angle end_horizontal, double horizontal_incr)
        {
            // The vertical range must be non-negative and ascending, so start 10 with end 5 throws
            // while 0 to 0 passes.
            if (start_vertical < 0 || end_vertical < 0 || start_vertical > end_vertical)
                throw new ArgumentException(ErrorStrings.SCAN_FIELD_VERTICAL_INVALID);
            // Horizontal angles get no sign check and are compared by their InDegrees360 values.
            if (start_horizontal.InDegrees360 > end_horizontal.InDegrees360)
                throw new ArgumentException(ErrorStrings.SCAN_FIELD_HORIZONTAL_INVALID);
            // Only negative increments are rejected, so zero is accepted.
            if (vertical_incr < 0 || horizontal_incr < 0)
                throw new ArgumentException(ErrorStrings.SCAN_FIELD_INTERVAL_NEGATIVE);

            StartVertical = start_vertical;
            EndVertical = end_vertical;
            VerticalIncrement = vertical_incr;

            StartHorizontal = start_horizontal;
            EndHorizontal = end_horizontal;
            HorizontalIncrement = horizontal_incr;
        }
    }
}
