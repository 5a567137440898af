/*
 * 2D laser profile point made of a PointXY plus settable colour, amplitude, deviation, echo,
 * reflectance and time values. DeepClone and DeepCloneAt both build new records that copy all of
 * these values. DeepCloneAt takes X and Y from another coordinate instead of this one.
 */
using System;
using MathsLib;
using PointsLib.Rendering;

namespace PointsLib
{
    public class ProfilePointRecord : PointXY, I2DLaserPoint
    {
        public byte Red { get; set; }

        public byte Green { get; set; }

        public byte Blue { get; set; }

        public double Amplitude { get; set; }

        public double Deviation { get; set; }

        public LaserEcho Echo { get; set; }

        public double Reflectance { get; set; }

        public DateTime Time { get; set; }

        public ProfilePointRecord(double x, double y) : base(x, y) { }

        /// <summary>
        /// Copies properties one by one; a property added to this class must also be added here and
        /// in DeepCloneAt, or clones will not carry it.
        /// </summary>
        public I2DLaserPoint DeepClone() => new ProfilePointRecord(X,Y)
        {
            Time = this.Time,
            Amplitude = this.Amplitude,
            Reflectance = this.Reflectance,
            Echo = this.Echo,
            Red = this.Red,
            Green = this.Green,
            Blue = this.Blue,
            Deviation = this.Deviation
        };

        /// <summary>
        /// Copies every attribute onto new coordinates taken from the given point.
        /// </summary>
        public I2DLaserPoint DeepCloneAt(I2DCoordinate coordinate)
        {
            if (coordinate == null) throw new ArgumentNullException(nameof(coordinate));

            // Only X and Y come from the argument; anything else the coordinate carries is not
            // copied.
            return new ProfilePointRecord(coordinate.X, coordinate.Y)
            {
                Time = this.Time,
                Amplitude = this.Amplitude,
                Reflectance = this.Reflectance,
                Echo = this.Echo,
                Red = this.Red,
                Green = this.Green,
                Blue = this.Blue,
                Deviation = this.Deviation
            };
        }
    }

}
