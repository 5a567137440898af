/*
 * Declares the contract for one laser line probe: read-only properties report its identity,
 * current scan settings, and the support flag or allowed bounds for each tunable value, while
 * bool-returning methods request a change and report the outcome. Settings can also be handled as
 * whole ILaserLineProbeSettings records through the list, set, add, edit and delete methods. Probe
 * data arrives through the five events rather than as return values. Every bool crossing the
 * interop boundary is marshalled as a single byte, so the layout matches an unmanaged side that
 * uses one-byte booleans.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface ILaserLineProbe
    {
        /// <summary>
        /// Despite its verb-like name this is a property, read without parentheses.
        /// </summary>
        int GetID { get; }
        string ProbeName { get; }
        string SerialNumber { get; }
        double FirmwareVersion { get; }
        double ExpansionCoefficient { get; }
        VelnonorScanRate ScanRate { get; }
        VelnonorScanDensity ScanDensity { get; }
        /// <summary>
        /// UnmanagedType.U1 makes the getter's bool travel as one byte instead of the default
        /// four-byte Win32 BOOL. Every bool member below carries the same attribute, and a new bool
        /// member needs it too, or the two sides could read different widths.
        /// </summary>
        bool LowThresholdSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary>
        /// LowThreshold is reported together with its Min and Max bounds and the
        /// LowThresholdSupported flag. The same group of support flag, value and bounds repeats for
        /// the high and width thresholds, laser intensity and reflection filter. Nothing in this
        /// declaration enforces the bounds; SetLowThreshold and its siblings report their outcome
        /// only through the bool they return.
        /// </summary>
        int LowThreshold { get; }
        int MaxLowThreshold { get; }
        int MinLowThreshold { get; }
        bool HighThresholdSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        int HighThreshold { get; }
        int MaxHighThreshold { get; }
        int MinHighThreshold { get; }
        bool WidthThresholdSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        int WidthThreshold { get; }
        int MaxWidthThreshold { get; }
        int MinWidthThreshold { get; }
        bool ScannerOn { [return: MarshalAs(UnmanagedType.U1)] get; }
        int FrameMode { get; }
        VelnonorScanAlgorithm Algorithm { get; }
        int Exposure { get; }
        int MaxExposure { get; }
        int MinExposure { get; }
        VelnonorLaserLineProbeModel ProbeModel { get; }
        bool IsActive { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsConnected { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsReadOnly { [return: MarshalAs(UnmanagedType.U1)]  get;}
        bool IsRangeFinderEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsRangeFinderLaserEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsHighAccuracyEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsVisibleLightEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
        string CustomImageId { get; }
        bool IsFavorite { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary>
        /// These arrays use the same enum types that SetScanDensity, SetScanRate and
        /// SetScanAlgorithm take.
        /// </summary>
        VelnonorScanDensity[] AvailableScanDensities { get; }
        VelnonorScanRate[] AvailableScanRates { get; }
        VelnonorScanAlgorithm[] AvailableAlgorithms { get; }
        bool LaserIntensitySupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        int LaserIntensity { get; }
        int MaxLaserIntensity { get; }
        int MinLaserIntensity { get; }
        bool ReflectionFilterSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool ReflectionFilterOn { [return: MarshalAs(UnmanagedType.U1)] get; }
        int ReflectionFilter { get; }
        int MaxReflectionFilter { get; }
        int MinReflectionFilter { get; }
        bool MovementFilterSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool MovementFilterOn { [return: MarshalAs(UnmanagedType.U1)] get; }
        double MovementFilter { get; }
        bool IsColorModeAvailable { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsColorModeLedEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
        VelnonorLaserLineProbeMode Mode { get; }
        string DisplayName { get; }
        VelnonorLaserColor LaserColor { get; }
        int MaxColorExposure { get; }
        int MinColorExposure { get; }
        int DefaultColorExposure { get; }
        int MaxColorAutoExposure { get; }
        int MinColorAutoExposure { get; }
        int DefaultColorAutoExposure { get; }
        int MaxColorBrightness { get; }
        int MinColorBrightness { get; }
        int DefaultColorBrightness { get; }
        /// <summary>
        /// Despite its name this is an int, like the other color bounds around it, not a support
        /// flag.
        /// </summary>
        int MaxColorGainSupported { get; }
        int MinColorGainSupported { get; }
        int DefaultColorGain { get; }
        int MaxCogColumnWidth { get; }
        int MaxCogRowWidth { get; }
        bool HighDensitySupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool HighDensityOn { [return: MarshalAs(UnmanagedType.U1)] get; }
        int MinWindowingColumnWidth { get; }
        int MinWindowingRowWidth { get; }
        IProbeCompensation ActiveCompensation { get; }
        bool MaxScanRateSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        int MaxScanRate { get; }
        int MaxScanRateIncrement { get; }
        int MinMaxScanRate { get; }
        int MaxMaxScanRate { get; }
        bool DarkAndShinyModeSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool DarkAndShinyMode { [return: MarshalAs(UnmanagedType.U1)] get; }
        ProbeSeat Seat { get; }
        /// <summary>
        /// Both the parameter and the result are one-byte booleans. The returned bool reports the
        /// outcome of the request, and IsRangeFinderEnabled is the matching getter.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableRangeFinder([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableRangeFinderLaser([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableAutoLLPSettings();

        /// <summary>
        /// Returns stored settings as ILaserLineProbeSettings objects. SetSetting, AddSetting,
        /// EditSetting and DeleteSetting each take one such object and return a one-byte bool.
        /// </summary>
        ILaserLineProbeSettings[] GetSettingsList();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetSetting(ILaserLineProbeSettings llpSetting);

        [return: MarshalAs(UnmanagedType.U1)]
        bool AddSetting(ILaserLineProbeSettings llpSetting);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EditSetting(ILaserLineProbeSettings llpSetting);

        [return: MarshalAs(UnmanagedType.U1)]
        bool DeleteSetting(ILaserLineProbeSettings llpSetting);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableHighAccuracyMode([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableVisibleLight([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableMovementFilter([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetMovementFilter(double movement);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableReflectionFilter([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetReflectionFilter(int reflection);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetLaserIntensity(int laserIntensity);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetLowThreshold(int lowThreshold);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetHighThreshold(int highThreshold);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetWidthThreshold(int widthThreshold);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetExposure(int exposure);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetScanAlgorithm(VelnonorScanAlgorithm scanAlgorithm);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetScanRate(VelnonorScanRate scanRate);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetScanDensity(VelnonorScanDensity scanDensity);

        /// <summary>
        /// Applies rate, density, algorithm, thresholds, frame mode, scanner state and exposure in
        /// one call. The threshold parameters come in the order low, width, high, unlike the
        /// property order low, high, width. Because all three are int, swapped arguments still
        /// compile, so passing them by name is safer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetCameraInfo(VelnonorScanRate scanRate, VelnonorScanDensity scanDensity, VelnonorScanAlgorithm algorithm, int lowThreshold, int widthThreshold, int highThreshold, int frameMode, [MarshalAs(UnmanagedType.U1)] bool scannerOn, int exposure);

        /// <summary>
        /// Nine of the eleven parameters are positional doubles, so a swapped offset and angle
        /// compiles without warning; naming the arguments avoids that. The compensation date comes
        /// last.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetCompensation(double xOffset, double yOffset, double zOffset, double angleA, double angleB, double angleC, double twoSigma, double maxError, double probeTemperature, double expansionCoefficient, DateTime probeCompensationDate);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetMode(VelnonorLaserLineProbeMode mode);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableColorModeLed([MarshalAs(UnmanagedType.U1)] bool enabled);

        /// <summary>
        /// Color exposure is read through this method rather than a property. Its bounds and
        /// default are given by MinColorExposure, MaxColorExposure and DefaultColorExposure.
        /// </summary>
        int GetColorExposure();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetColorExposure(int exposure);

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableColorModeUpdates([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool AreColorCorrectionsEnabled();

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableColorCorrections([MarshalAs(UnmanagedType.U1)] bool enabled);

        /// <summary>
        /// Takes the same uint form that GetEnabledColorCorrectionTypes returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetEnabledColorCorrectionTypes(uint corrections);

        uint GetEnabledColorCorrectionTypes();

        VelnonorColorScanAlgorithm GetColorScanAlgorithm();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetColorScanAlgorithm(VelnonorColorScanAlgorithm algorithm);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetMaxAutoColorExposure(int maxExposure);

        int GetMaxAutoColorExposure();

        int GetColorBrightness();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetColorBrightness(int colorBrightness);

        double GetGrayscaleGamma();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetGrayscaleGamma(double gamma);

        [return: MarshalAs(UnmanagedType.U1)]
        bool GetColorGammaCorrectionEnabled();

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableColorGammaCorrection([MarshalAs(UnmanagedType.U1)] bool enabled);

        double GetColorGamma();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetColorGamma(double gamma);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetColorMaxGain(int maxGain);

        int GetColorMaxGain();

        int GetAngularThreshold();

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetAngularThreshold(int threshold);

        /// <summary>
        /// customWindow is passed with every mode. GetPrecisionMode and GetPrecisionWindow read the
        /// two values back separately.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetPrecisionMode(PrecisionMode mode, PrecisionWindow customWindow);

        PrecisionMode GetPrecisionMode();

        PrecisionWindow GetPrecisionWindow();

        [return: MarshalAs(UnmanagedType.U1)]
        bool EnableHighDensityMode([MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetMaxScanRate(int maxScanRate);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetDarkAndShinyMode([MarshalAs(UnmanagedType.U1)] bool enabled);

        /// <summary>
        /// Each event carries its own event-args type, which defines the payload that handlers
        /// receive.
        /// </summary>
        event EventHandler<LaserLineProbeUpdateEventArgs> LaserLineProbeUpdate;
        event EventHandler<ColorLaserLineProbeUpdateEventArgs> ColorLaserLineProbeUpdate;
        event EventHandler<CogUpdateEventArgs> CogUpdate;
        event EventHandler<AutoLaserLineProbeSettingsUpdateEventArgs> AutoLaserLineProbeSettingsUpdate;
        event EventHandler<ImageUpdateEventArgs> ImageUpdate;
    }
}
