/*
 * Plain data carrier for one laser line probe scan profile: every member is an auto property with
 * a public getter and setter, and the class has no logic of its own.
 */
namespace GarroDex.Server.ProbeManagement
{
    public class LaserLineProbeProfileDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public LaserLineProbeModel Model { get; set; }
        public ScanArmRate ScanRate { get; set; }
        public ScanArmDensity ScanDensity { get; set; }
        public ScanArmAlgorithm Algorithm { get; set; }
        public int MaximumExposure { get; set; }
        public int Exposure { get; set; }
        /// <summary>
        /// The thresholds here are plain ints, whereas LaserLineProbe receives nullable thresholds
        /// from the XML reader.
        /// </summary>
        public int NoiseThreshold { get; set; }
        public int WidthThreshold { get; set; }
        public int PeakThreshold { get; set; }
        public int LaserIntensity { get; set; }
        public bool ReflectionFilterEnabled { get; set; }
        public int ReflectionFilter { get; set; }
        public bool MovementFilterEnabled { get; set; }
        public double MovementFilter { get; set; }
        public bool IsCurrentSetting { get; set; }
        public int AngularFilter { get; set; }
        public bool HighDensityEnabled { get; set; }
        public int MaxScanRate { get; set; }
        public bool DarkAndShinyMode { get; set; }
    }
}
