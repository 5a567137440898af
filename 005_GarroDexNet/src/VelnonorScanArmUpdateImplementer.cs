/*
 * Holds one laser line probe frame on top of the arm update from GarroDexUpdateImplementer. It
 * carries three coordinate arrays for the scanned line and numeric scanner readings. Both
 * constructors defer to the base, and every property is settable, so the frame is filled after
 * construction.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// One laser line probe frame: the arm update plus the scanned line and the scanner state. Arrays start empty.
    /// </summary>
    internal class VelnonorScanArmUpdateImplementer : GarroDexUpdateImplementer, ILaserLineProbeUpdate
    {
        internal VelnonorScanArmUpdateImplementer(GarroDexApiSingleton api) : base(api)
        {
        }

        internal VelnonorScanArmUpdateImplementer() : base()
        {
        }

        /// <summary>
        /// VarXs, VarYs and VarZs are separate settable arrays, so nothing here keeps their lengths
        /// equal. Pairing them by index relies on whatever fills them.
        /// </summary>
        public virtual double[] VarXs { get; set; } = new double[0];
        public virtual double[] VarYs { get; set; } = new double[0];
        public virtual double[] VarZs { get; set; } = new double[0];
        public virtual int Exposure { get; set; }
        public virtual int MaxPixel { get; set; }
        public virtual int AverageWidth { get; set; }
        public virtual int COGCount { get; set; }
        public virtual int DynamicExposure { get; set; }
        public virtual double DynamicExposureTime { get; set; }
        public virtual double Saturation { get; set; }
        public virtual int LaserIntensity { get; set; }
        public virtual double FramesPerSecond { get; set; }
    }
}
