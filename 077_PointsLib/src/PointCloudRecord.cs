/*
 * Time-stamped 3D point used as a laser record. It also serves as a colourable, monitorable,
 * target and laser point, and carries intensities, colour channels, amplitude, deviation, echo and
 * reflectance, all settable after construction. The two public copy methods copy every one of
 * these fields. The explicit interface implementations forward to them, so each interface gets a
 * clone typed as itself.
 */
using MathsLib;
using PointsLib.Monitoring;
using PointsLib.Navigation;
using PointsLib.Rendering;
using System;

namespace PointsLib
{
    public class PointCloudRecord : PointXYZt, IMonitorable, IColourable3DPoint, ITargetPoint, ILaserPoint
    {
        public UInt16 Intensity16 { get; set; }
        public byte Intensity { get; set; }
        /// <summary>
        /// The colour channels, Alpha included, stay 0 until set.
        /// </summary>
        public byte Red { get; set; } = 0;
        public byte Green { get; set; } = 0;
        public byte Blue { get; set; } = 0;
        public byte Alpha { get; set; } = 0;
        public double Amplitude { get; set; }
        public double Deviation { get; set; }
        public LaserEcho Echo { get; set; }
        public double Reflectance { get; set; }

        public PointCloudRecord(double p_x, double p_y, double p_z) : base(p_x, p_y, p_z) { }
        /// <summary>
        /// This constructor sets Time, Amplitude, Reflectance and Echo; the intensities, colour and
        /// Deviation keep their defaults.
        /// </summary>
        public PointCloudRecord(double p_x, double p_y, double p_z, DateTime time, double amplitude, double reflectance, LaserEcho echo) : base(p_x, p_y, p_z)
        {
            Time = time;
            Amplitude = amplitude;
            Reflectance = reflectance;
            Echo = echo;
        }

        /// <summary>
        /// Forwards to the public DeepClone, so the IMonitorable and ILaserPoint clones share one
        /// copy routine.
        /// </summary>
        IMonitorable IDeepCloneable<IMonitorable>.DeepClone() => DeepClone();

        IMonitorable IDeepCloneable3DCoordinate<IMonitorable>.DeepCloneAt(I3DCoordinate coordinate) => DeepCloneAt(coordinate);

        ILaserPoint IDeepCloneable<ILaserPoint>.DeepClone() => DeepClone();

        ILaserPoint IDeepCloneable3DCoordinate<ILaserPoint>.DeepCloneAt(I3DCoordinate coordinate) => DeepCloneAt(coordinate);
        
        public PointCloudRecord DeepClone() => new PointCloudRecord(X, Y, Z)
        {
            Time = Time,
            Amplitude = Amplitude,
            Reflectance = Reflectance,
            Echo = Echo,
            Red = Red,
            Green = Green,
            Blue = Blue,
            Alpha = Alpha,
            Intensity = Intensity,
            Intensity16 = Intensity16,
            Deviation = Deviation
        };

        /// <summary>
        /// Copies the same fields as DeepClone, but the position comes from coordinate; null throws
        /// ArgumentNullException.
        /// </summary>
        public PointCloudRecord DeepCloneAt(I3DCoordinate coordinate)
        {
            if (coordinate == null)
                throw new ArgumentNullException(nameof(coordinate));

            return new PointCloudRecord(coordinate.X, coordinate.Y, coordinate.Z)
            {
                Time = Time,
                Amplitude = Amplitude,
                Reflectance = Reflectance,
                Echo = Echo,
                Red = Red,
                Green = Green,
                Blue = Blue,
                Alpha = Alpha,
                Intensity = Intensity,
                Intensity16 = Intensity16,
                Deviation = Deviation
            };
        }

        /// <summary>
        /// Prints only X, Y and Z, each on its own line; time, colour and laser fields are left
        /// out.
        /// </summary>
        public override string ToString() => "{ " + X.ToString() + "\n  " + Y.ToString() + "\n  " + Z.ToString() + " }";
    }
}
