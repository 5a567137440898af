namespace GarviTor.ZEB.GPSIntegration.Calibration
{
    /// <summary>
    /// Where the GPS antenna sits on the scanner: its offset (metres) in the scanner's own frame.
    /// </summary>
    public class GpsSystemCalibrationInfo
    {
        public double LeverArmX { get; set; }
        public double LeverArmY { get; set; }
        public double LeverArmZ { get; set; }
    }
}
