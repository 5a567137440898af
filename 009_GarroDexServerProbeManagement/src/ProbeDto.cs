/*
 * Carries one probe between the server and its callers in a single flat shape. It holds identity
 * and seat, thermal expansion, compensations, the trigger settings for intelligent probes, and the
 * laser line scan settings. The nullable laser fields mirror the optional settings of
 * LaserLineProbe, so an unset value stays distinct from zero or false.
 */
namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// One flat record for every probe kind; members that do not apply to a kind stay at their
    /// defaults. Laser line members carry the LaserLineProbe prefix where the model's name is
    /// shared with other probes.
    /// </summary>
    public class ProbeDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public ProbeType Type { get; set; }
        public SeatPosition Seat { get; set; }
        public string SerialNumber { get; set; }
        public double Diameter { get; set; }
        public double ExpansionCoefficient { get; set; }
        public bool IsFavorite { get; set; }
        public string Image { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// This starts as an empty array, so reading it needs no null check unless a caller assigns
        /// null.
        /// </summary>
        public CompensationDto[] Compensations { get; set; } = new CompensationDto[0];
        public bool IntelligentProbeAsHardProbe { get; set; }
        public bool AuxiliarySwitchEnabled { get; set; }
        public long DebounceTime { get; set; }
        public double MinAssertTime { get; set; }
        public long LaserLineProbeSerialNumber { get; set; }
        public LaserLineProbeModel LaserLineProbeModel { get; set; }
        public ScanArmRate ScanRate { get; set; }
        public ScanArmDensity ScanDensity { get; set; }
        public ScanArmAlgorithm Algorithm { get; set; }
        public int Exposure { get; set; }
        /// <summary>
        /// Null means the setting is absent, matching the elements that LaserLineProbe writes only
        /// when a value is set.
        /// </summary>
        public int? NoiseThreshold { get; set; }
        public int? WidthThreshold { get; set; }
        public int? PeakThreshold { get; set; }
        public int LaserIntensity { get; set; }
        public bool ReflectionFilterEnabled { get; set; }
        public int ReflectionFilter { get; set; }
        public bool MovementFilterEnabled { get; set; }
        public double MovementFilter { get; set; }
        public int AngularFilter { get; set; }
        public bool RangeFinderEnabled { get; set; }
        public bool? RangeFinderLaserEnabled { get; set; }
        public bool HighAccuracyEnabled { get; set; }
        public bool? ColorModeAvailable { get; set; }
        public LaserLineProbeMode? LaserLineProbeMode { get; set; }
        public bool? LedEnabled { get; set; }
        public int? ColorExposure { get; set; }
        /// <summary>
        /// No initializer, so this stays null unless it is set.
        /// </summary>
        public LaserLineProbeProfileDto[] LaserLineProfiles { get; set; }
        public bool HighDensityEnabled { get; set; }
        public int MaxScanRate { get; set; }
        public bool DarkAndShinyMode { get; set; }
    }
}
