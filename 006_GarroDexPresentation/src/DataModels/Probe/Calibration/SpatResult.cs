/*
 * Holds the outcome of a SPAT measurement. It stores a half peak amplitude and a validity flag for
 * each of X, Y and Z, the arm specification value, the overall CompensationStatus and the report
 * data. Everything is set once in the constructor.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Probe.Calibration
{
    public class SpatResult
    {
        /// <summary>
        /// The arguments alternate between each axis amplitude and its validity flag, then come the
        /// spec, the status and the report. The order must match the parameter names, since
        /// same-typed values can be swapped without any error.
        /// </summary>
        public SpatResult(double halfPeakAmplitudeX, bool isHalfPeakAmplitudeXValid,
                          double halfPeakAmplitudeY, bool isHalfPeakAmplitudeYValid,
                          double halfPeakAmplitudeZ, bool isHalfPeakAmplitudeZValid,
                          double armSpec, CompensationStatus status, ISpatReport reportData)
        {
            ArmSpec = armSpec;
            Status = status;
            ReportData = reportData;

            HalfPeakAmplitudeX = halfPeakAmplitudeX;
            HalfPeakAmplitudeY = halfPeakAmplitudeY;
            HalfPeakAmplitudeZ = halfPeakAmplitudeZ;

            IsHalfPeakAmplitudeXValid = isHalfPeakAmplitudeXValid;
            IsHalfPeakAmplitudeYValid = isHalfPeakAmplitudeYValid;
            IsHalfPeakAmplitudeZValid = isHalfPeakAmplitudeZValid;
        }

        /// <summary>
        /// Each IsHalfPeakAmplitude*Valid flag belongs with the amplitude just above it. The flag
        /// is stored exactly as passed, never computed from the amplitude or ArmSpec.
        /// </summary>
        public double HalfPeakAmplitudeX { get; private set; }
        public bool IsHalfPeakAmplitudeXValid { get; private set; }
        public double HalfPeakAmplitudeY { get; private set; }
        public bool IsHalfPeakAmplitudeYValid { get; private set; }        
        public double HalfPeakAmplitudeZ { get; private set; }
        public bool IsHalfPeakAmplitudeZValid { get; private set; }        
        public double ArmSpec { get; private set; }
        /// <summary>
        /// The status can be shown with the CompensationStatus converters.
        /// </summary>
        public CompensationStatus Status { get; private set; }
        public ISpatReport ReportData { get; private set; }
    }
}
