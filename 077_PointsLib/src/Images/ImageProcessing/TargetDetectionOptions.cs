namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents a collection of options to be used in the target detection process.
    /// </summary>
    public class TargetDetectionOptions
    {
        /// <summary>
        /// Minimum number of pixels per target.
        /// </summary>
        public int MinimumNumberOfPixelsPerTarget { get; set; } = 2;

        /// <summary>
        /// Lower intensity threshold.
        /// </summary>
        public byte LowerIntensityThreshold { get; set; } = 160;

        /// <summary>
        /// Upper intensity threshold.
        /// </summary>
        public byte UpperIntensityThreshold { get; set; } = 255;

        /// <summary>
        /// Dimensions of the raster.
        /// </summary>
        public RasterDimensions Dimensions { get; set; } = RasterDimensions.Factory.CreateDimensionsUsingDefaults();
    }
}
