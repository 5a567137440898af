// Stand-in for the calibration of the ZEB Discovery image matching engine: the camera's lever
// arm (m) and roll, pitch and heading offsets (degrees) the image matcher tool sets.
namespace GarviTor.Revo.ZebDiscovery.ImageMatcher.Calibration
{
    public class CalibrationInfo
    {
        public double LeverArmX { get; set; }
        public double LeverArmY { get; set; }
        public double LeverArmZ { get; set; }
        public double RollOffset { get; set; }
        public double PitchOffset { get; set; }
        public double HeadingOffset { get; set; }

        public static CalibrationInfo CreateZeroCalibration() => new CalibrationInfo();
    }
}
