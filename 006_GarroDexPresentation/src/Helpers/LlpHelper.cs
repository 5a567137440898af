using System.Windows.Media;
using GarroDex.Interfaces;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Helpers
{
    /// <summary>
    /// Conversions between the laser line probe values of the driver and of the screens, and the
    /// preview image the scanner screens show.
    /// </summary>
    public static class LlpHelper
    {
        /// <summary>
        /// The preview is an 8-bit grey image at screen resolution.
        /// </summary>
        public static readonly PixelFormat PreviewImageFormat = PixelFormats.Gray8;
        public const double PreviewImageDpiX = 96;
        public const double PreviewImageDpiY = 96;

        private const int PreviewImageWidth = 640;
        private const int PreviewImageHeight = 480;

        public static int PreviewImageWidthForCogCount(ProbeType probeType) => PreviewImageWidth;

        public static int PreviewImageHeightForCogCount(ProbeType probeType) => PreviewImageHeight;

        public static int PreviewImageWidthForCogCount(VelnonorLaserLineProbeModel probeModel) => PreviewImageWidth;

        public static int PreviewImageHeightForCogCount(VelnonorLaserLineProbeModel probeModel) => PreviewImageHeight;

        /// <summary>
        /// Both sets list the same choices in the same order.
        /// </summary>
        public static LlpScanAlgorithms ConvertFromVelnonorLlpScanAlgorithmToLlpScanAlgorithms(VelnonorScanAlgorithm algorithm) => (LlpScanAlgorithms)(int)algorithm;

        public static VelnonorScanAlgorithm ConvertFromLlpScanAlgorithmsToVelnonorLlpScanAlgorithm(LlpScanAlgorithms algorithm) => (VelnonorScanAlgorithm)(int)algorithm;

        public static LlpScanDensities ConvertFromVelnonorLlpScanDensityToLlpScanDensities(VelnonorScanDensity density) => (LlpScanDensities)(int)density;

        public static VelnonorScanDensity ConvertFromLlpScanDensitiesToVelnonorLlpScanDensity(LlpScanDensities density) => (VelnonorScanDensity)(int)density;

        public static LlpScanRates ConvertFromVelnonorLlpScanRateToLlpScanRates(VelnonorScanRate rate) => (LlpScanRates)(int)rate;

        public static VelnonorScanRate ConvertFromLlpScanRatesToVelnonorLlpScanRate(LlpScanRates rate) => (VelnonorScanRate)(int)rate;

        /// <summary>
        /// The screens' probe type of a laser line probe model; V7 models and unknown ones count as
        /// the latest known kind of their family.
        /// </summary>
        public static ProbeType ConvertFromVelnonorLlpModelToProbeType(VelnonorLaserLineProbeModel model)
        {
            switch (model)
            {
                case VelnonorLaserLineProbeModel.V1:
                    return ProbeType.LaserLineV1;
                case VelnonorLaserLineProbeModel.V2:
                    return ProbeType.LaserLineV2;
                case VelnonorLaserLineProbeModel.V3:
                    return ProbeType.LaserLineV3;
                case VelnonorLaserLineProbeModel.V4:
                    return ProbeType.LaserLineV4;
                case VelnonorLaserLineProbeModel.V5:
                    return ProbeType.LaserLineV5;
                case VelnonorLaserLineProbeModel.V6_SD:
                    return ProbeType.LaserLineV6SD;
                case VelnonorLaserLineProbeModel.V6_DS:
                    return ProbeType.LaserLineV6DS;
                case VelnonorLaserLineProbeModel.V6_COLOR:
                    return ProbeType.LaserLineV6Color;
                case VelnonorLaserLineProbeModel.V7R:
                    return ProbeType.LaserLineV7R;
                case VelnonorLaserLineProbeModel.V7P:
                    return ProbeType.LaserLineV7P;
                case VelnonorLaserLineProbeModel.V7S:
                    return ProbeType.LaserLineV7S;
                case VelnonorLaserLineProbeModel.V7E:
                    return ProbeType.LaserLineV7E;
                default:
                    return ProbeType.LaserLineV6;
            }
        }
    }
}
