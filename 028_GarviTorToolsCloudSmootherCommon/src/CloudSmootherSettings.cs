#pragma warning disable 1591

namespace GarviTor.Tools.CloudSmoother.Common
{
    public class CloudSmootherSettings
    {
        public string LaszFileInPath { get; set; } = string.Empty;

        public string LaszFileOutPath { get; set; } = string.Empty;

        /// <summary>
        /// Search radii for the smoothing filter, in cloud units. The largest one also sets the
        /// block overlap.
        /// </summary>
        public static double MaxNearestNeighbourSearchRadius { get; } = 0.03d;

        public static double MidNearestNeighbourSearchRadius { get; } = 0.02d;

        public static double MinNearestNeighbourSearchRadius { get; } = 0.01d;

        /// <summary>
        /// Target number of points per block.
        /// </summary>
        public static int ApproximatePointGroupSize { get; } = 25000000; //a lot of RAM required to run if processing a block, which means we need more smaller blocks 
    }
}
