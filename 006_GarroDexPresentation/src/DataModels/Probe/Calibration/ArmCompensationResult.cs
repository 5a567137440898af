/*
 * Holds the X, Y and Z half peak amplitudes of an arm compensation run next to the values from the
 * previous run. This lets the two runs be compared.
 */
using System.Windows.Media.Media3D;

namespace GarroDex.Presentation.DataModels.Probe.Calibration
{
    public class ArmCompensationResult
    {
        /// <summary>
        /// The arguments are three current values followed by three previous values, each in X, Y,
        /// Z order. Swapping groups swaps the meaning of the properties without any error.
        /// </summary>
        public ArmCompensationResult(double halfPeakAmplitudeX, double halfPeakAmplitudeY, double halfPeakAmplitudeZ, double previousHalfPeakAmplitudeX, double previousHalfPeakAmplitudeY, double previousHalfPeakAmplitudeZ)
        {
            HalfPeakAmplitudeX = halfPeakAmplitudeX;
            HalfPeakAmplitudeY = halfPeakAmplitudeY;
            HalfPeakAmplitudeZ = halfPeakAmplitudeZ;
            PreviousHalfPeakAmplitudeX = previousHalfPeakAmplitudeX;
            PreviousHalfPeakAmplitudeY = previousHalfPeakAmplitudeY;
            PreviousHalfPeakAmplitudeZ = previousHalfPeakAmplitudeZ;
        }

        /// <summary>
        /// The setters are private, so a result cannot be changed after it is built.
        /// </summary>
        public double HalfPeakAmplitudeX { get; private set; }
        public double HalfPeakAmplitudeY { get; private set; }
        public double HalfPeakAmplitudeZ { get; private set; }
        public double PreviousHalfPeakAmplitudeX { get; private set; }
        public double PreviousHalfPeakAmplitudeY { get; private set; }
        public double PreviousHalfPeakAmplitudeZ { get; private set; }
    }
}
