/*
 * Event data with two doubles, an XY vector angle and an XY vector length ratio. Both are set only
 * in the constructor, and their units are not fixed here.
 */
namespace GarroDex.Presentation.Services
{
    using System;

    public class CalibrationProbePositionChangedEventArgs : EventArgs
    {
        public CalibrationProbePositionChangedEventArgs(double xyVectorAngle, double xyVectorLengthRatio)
        {
            this.XyVectorAngle = xyVectorAngle;
            this.XyVectorLengthRatio = xyVectorLengthRatio;
        }

        public double XyVectorAngle { get; private set; }

        public double XyVectorLengthRatio { get; private set; }
    }
}
