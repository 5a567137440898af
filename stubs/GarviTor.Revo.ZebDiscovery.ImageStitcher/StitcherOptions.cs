// Stand-in for the options of the ZEB Discovery image stitching engine: the values the image
// stitcher tool sets, with the defaults its help text gives.
namespace GarviTor.Revo.ZebDiscovery.ImageStitcher
{
    public class StitcherOptions
    {
        public enum ImageSpacing
        {
            CountBased,
            DistanceBased
        }

        public ImageSpacing ImageSpacingType { get; set; } = ImageSpacing.CountBased;
        public int ImageDecimation { get; set; } = 1;
        public float DistanceSpacing { get; set; }
        public uint FramesSkippedAtStart { get; set; }
        public byte NumberOfThreads { get; set; } = 2;
        public bool UseFastStitch { get; set; }
        public uint JpegQuality { get; set; } = 100;
        public bool UtcTimeInImageFileName { get; set; } = true;

        public static StitcherOptions CreateDefaultOptions() => new StitcherOptions();
    }
}
