// Stand-in for the ZEB Discovery image matching engine, which aligns the camera images (and an
// optional camera trajectory) to the ZEB trajectory; the engine is not in the repository, so
// ConnectAlign refuses with a clear message.
using GarviTor.Revo.ZebDiscovery.ImageMatcher.Calibration;

namespace GarviTor.Revo.ZebDiscovery.ImageMatcher
{
    public static class ZebDiscoveryImageMatcher
    {
        public static bool ConnectAlign(string zebTrajectoryFile, string cameraTrajectoryFile, string imageListFile, string imageFolder,
            string scannerCentredFileOut, string cameraCentredFileOut, string alignmentInfoFileOut, string rphFileOut,
            CalibrationInfo calibrationInfo, out double fitScore, out string message)
        {
            fitScore = 0;
            message = "The ZEB Discovery image matching engine is not part of this build.";
            return false;
        }
    }
}
