/*
 * Holds the options for one flash run, and FlashSingleStaticScanInput takes its input and output
 * paths, debug flags, write flags, distance range and scanner position from here.
 */
using GarviTor.Maths.Statistics;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Tools.Flash.Common
{
    public class FlashProcessorSettings
    {
        public bool PerformFlash { get; set; } = true;
        public bool ExtractStatics { get; set; }
        public string PointCloudFileInPath { get; set; }
        public string PointCloudFileOutPath { get; set; }
        public string DebugPointCloudFileOutPath { get; set; }
        public string FullPointCloudFileInPath { get; set; }
        public int WidthResolution { get; set; } = 6928;
        public bool OutputDebugRasters { get; set; }
        public bool OutputDebugPointClouds { get; set; }
        /// <summary>
        /// Read as x, y, z from its first three components; null disables range filtering in
        /// FlashSingleStaticScanInput and puts the E57 scan pose at the origin.
        /// </summary>
        public Vector<double> ScannerPosition { get; set; }
        public bool UsePlanarInterpolation { get; set; }
        public double InterpolationEdgeThreshold { get; set; } = 0.05;
        public bool UseEdgeFiltering { get; set; }
        public double ResamplingEdgeThreshold { get; set; } = 0.05;
        public int ResamplingWindowSize { get; set; } = 6;
        /// <summary>
        /// Null by default, and when null no range is passed to the flash processor and no distance
        /// filter is applied.
        /// </summary>
        public OneDRange PointDistanceExtents { get; set; }
        /// <summary>
        /// Get-only, with a new 0 to 120 instance for each settings object; nothing here copies it
        /// into PointDistanceExtents.
        /// </summary>
        public OneDRange DefaultPointDistanceExtents { get; } = new OneDRange() { Minimum = 0, Maximum = 120 };
        public string SensorVendor { get; set; } = string.Empty;
        public string SensorModel { get; set; } = string.Empty;
        public string SensorSerialNumber { get; set; } = string.Empty;
        public bool WriteLaz { get; set; }
        public bool WriteStructuredE57 { get; set; }
        public string E57AdditionalPointCloudFileIn { get; set; } = string.Empty;
        public bool E57AttachImagesToAdditionalCloud { get; set; }
        public bool UseGapFilling { get; set; } = true;
        public double PlanarRMSToleranceForInterpolation { get; set; } = 0.01;
        public int MaxInterpolationWindowSize { get; set; } = 3;
        public bool SplitE57File { get; set; }
    }
}
