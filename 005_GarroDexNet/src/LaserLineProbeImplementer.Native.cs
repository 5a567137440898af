/*
 * Forwards each laser line probe setting, switch and reading to the driver through the_api.
 * Setters and switches go through Command, and getters return whatever TryRead put in its out
 * variable. The command string is nameof of the calling method, so renaming any method here
 * changes what the driver is asked to run. Arguments are passed in parameter order, and nothing is
 * checked or converted on this side. Saved profiles travel as ILaserLineProbeSettings objects, and
 * RefreshProperties hands the driver this object itself.
 */
using System;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class LaserLineProbeImplementer
    {
        /// <summary>
        /// The profile object is the only argument sent, with no null check here; EditSetting,
        /// DeleteSetting and SetSetting send their ILaserLineProbeSettings the same way.
        /// </summary>
        public virtual bool AddSetting(ILaserLineProbeSettings llpSetting)
        {
            return the_api.Command(nameof(AddSetting), llpSetting);
        }

        public virtual bool AreColorCorrectionsEnabled()
        {
            // The out value is returned without regard to how the read went, so false stands both
            // for disabled and for no reading.
            bool value;
            the_api.TryRead(nameof(AreColorCorrectionsEnabled), out value);
            return value;
        }

        public virtual bool DeleteSetting(ILaserLineProbeSettings llpSetting)
        {
            return the_api.Command(nameof(DeleteSetting), llpSetting);
        }

        public virtual bool EditSetting(ILaserLineProbeSettings llpSetting)
        {
            return the_api.Command(nameof(EditSetting), llpSetting);
        }

        public virtual bool EnableAutoLLPSettings()
        {
            // Takes no argument, so only the command name goes to the driver.
            return the_api.Command(nameof(EnableAutoLLPSettings));
        }

        public virtual bool EnableColorCorrections(bool enabled)
        {
            // The Enable… methods here send their bool unchanged, so passing false sends the same
            // command with false as its value.
            return the_api.Command(nameof(EnableColorCorrections), enabled);
        }

        public virtual bool EnableColorGammaCorrection(bool enabled)
        {
            return the_api.Command(nameof(EnableColorGammaCorrection), enabled);
        }

        public virtual bool EnableColorModeLed(bool enabled)
        {
            return the_api.Command(nameof(EnableColorModeLed), enabled);
        }

        public virtual bool EnableColorModeUpdates(bool enabled)
        {
            return the_api.Command(nameof(EnableColorModeUpdates), enabled);
        }

        public virtual bool EnableHighAccuracyMode(bool enabled)
        {
            return the_api.Command(nameof(EnableHighAccuracyMode), enabled);
        }

        public virtual bool EnableHighDensityMode(bool enabled)
        {
            return the_api.Command(nameof(EnableHighDensityMode), enabled);
        }

        public virtual bool EnableMovementFilter(bool enabled)
        {
            return the_api.Command(nameof(EnableMovementFilter), enabled);
        }

        public virtual bool EnableRangeFinder(bool enabled)
        {
            return the_api.Command(nameof(EnableRangeFinder), enabled);
        }

        public virtual bool EnableRangeFinderLaser(bool enabled)
        {
            return the_api.Command(nameof(EnableRangeFinderLaser), enabled);
        }

        public virtual bool EnableReflectionFilter(bool enabled)
        {
            return the_api.Command(nameof(EnableReflectionFilter), enabled);
        }

        public virtual bool EnableVisibleLight(bool enabled)
        {
            return the_api.Command(nameof(EnableVisibleLight), enabled);
        }

        public virtual int GetAngularThreshold()
        {
            // Integer readings like this one come back as 0 when TryRead leaves the default, so 0
            // covers both a real zero and no reading.
            int value;
            the_api.TryRead(nameof(GetAngularThreshold), out value);
            return value;
        }

        public virtual int GetColorBrightness()
        {
            int value;
            the_api.TryRead(nameof(GetColorBrightness), out value);
            return value;
        }

        public virtual int GetColorExposure()
        {
            int value;
            the_api.TryRead(nameof(GetColorExposure), out value);
            return value;
        }

        public virtual double GetColorGamma()
        {
            // A double reading falls back to 0.0 the same way, so 0.0 can't be told apart from a
            // real gamma of zero.
            double value;
            the_api.TryRead(nameof(GetColorGamma), out value);
            return value;
        }

        public virtual bool GetColorGammaCorrectionEnabled()
        {
            bool value;
            the_api.TryRead(nameof(GetColorGammaCorrectionEnabled), out value);
            return value;
        }

        public virtual int GetColorMaxGain()
        {
            int value;
            the_api.TryRead(nameof(GetColorMaxGain), out value);
            return value;
        }

        public virtual VelnonorColorScanAlgorithm GetColorScanAlgorithm()
        {
            // With no reading this is the enum's zero value, which need not be one of its named
            // members.
            VelnonorColorScanAlgorithm value;
            the_api.TryRead(nameof(GetColorScanAlgorithm), out value);
            return value;
        }

        public virtual uint GetEnabledColorCorrectionTypes()
        {
            // Returned as the raw uint from the driver; it is not split into parts or checked
            // here.
            uint value;
            the_api.TryRead(nameof(GetEnabledColorCorrectionTypes), out value);
            return value;
        }

        public virtual double GetGrayscaleGamma()
        {
            double value;
            the_api.TryRead(nameof(GetGrayscaleGamma), out value);
            return value;
        }

        public virtual int GetMaxAutoColorExposure()
        {
            int value;
            the_api.TryRead(nameof(GetMaxAutoColorExposure), out value);
            return value;
        }

        public virtual PrecisionMode GetPrecisionMode()
        {
            // Read separately from GetPrecisionWindow, although SetPrecisionMode writes the mode
            // and the window in one call.
            PrecisionMode value;
            the_api.TryRead(nameof(GetPrecisionMode), out value);
            return value;
        }

        public virtual PrecisionWindow GetPrecisionWindow()
        {
            PrecisionWindow value;
            the_api.TryRead(nameof(GetPrecisionWindow), out value);
            return value;
        }

        public virtual ILaserLineProbeSettings[] GetSettingsList()
        {
            ILaserLineProbeSettings[] value;
            the_api.TryRead(nameof(GetSettingsList), out value);
            // Unlike the other readings, a null result is replaced with an empty array, so callers
            // can loop over it without a null check.
            return value ?? new ILaserLineProbeSettings[0];
        }

        public virtual bool SetAngularThreshold(int threshold)
        {
            return the_api.Command(nameof(SetAngularThreshold), threshold);
        }

        public virtual bool SetCameraInfo(VelnonorScanRate scanRate, VelnonorScanDensity scanDensity, VelnonorScanAlgorithm algorithm, int lowThreshold, int widthThreshold, int highThreshold, int frameMode, bool scannerOn, int exposure)
        {
            // All nine values go in one command, in this order after the name. The scan rate, scan
            // density, algorithm and three thresholds also have their own single-value setters in
            // this class.
            return the_api.Command(nameof(SetCameraInfo), scanRate, scanDensity, algorithm, lowThreshold, widthThreshold, highThreshold, frameMode, scannerOn, exposure);
        }

        public virtual bool SetColorBrightness(int colorBrightness)
        {
            return the_api.Command(nameof(SetColorBrightness), colorBrightness);
        }

        public virtual bool SetColorExposure(int exposure)
        {
            return the_api.Command(nameof(SetColorExposure), exposure);
        }

        public virtual bool SetColorGamma(double gamma)
        {
            return the_api.Command(nameof(SetColorGamma), gamma);
        }

        public virtual bool SetColorMaxGain(int maxGain)
        {
            return the_api.Command(nameof(SetColorMaxGain), maxGain);
        }

        public virtual bool SetColorScanAlgorithm(VelnonorColorScanAlgorithm algorithm)
        {
            return the_api.Command(nameof(SetColorScanAlgorithm), algorithm);
        }

        public virtual bool SetCompensation(double xOffset, double yOffset, double zOffset, double angleA, double angleB, double angleC, double twoSigma, double maxError, double probeTemperature, double expansionCoefficient, DateTime probeCompensationDate)
        {
            // Eleven values go in one command, with the compensation date last as a DateTime;
            // moving a parameter changes which value the driver gets in that position.
            return the_api.Command(nameof(SetCompensation), xOffset, yOffset, zOffset, angleA, angleB, angleC, twoSigma, maxError, probeTemperature, expansionCoefficient, probeCompensationDate);
        }

        public virtual bool SetDarkAndShinyMode(bool enabled)
        {
            return the_api.Command(nameof(SetDarkAndShinyMode), enabled);
        }

        public virtual bool SetEnabledColorCorrectionTypes(uint corrections)
        {
            // The uint is forwarded as given, with no range or flag check on this side.
            return the_api.Command(nameof(SetEnabledColorCorrectionTypes), corrections);
        }

        public virtual bool SetExposure(int exposure)
        {
            return the_api.Command(nameof(SetExposure), exposure);
        }

        public virtual bool SetGrayscaleGamma(double gamma)
        {
            return the_api.Command(nameof(SetGrayscaleGamma), gamma);
        }

        public virtual bool SetHighThreshold(int highThreshold)
        {
            return the_api.Command(nameof(SetHighThreshold), highThreshold);
        }

        public virtual bool SetLaserIntensity(int laserIntensity)
        {
            return the_api.Command(nameof(SetLaserIntensity), laserIntensity);
        }

        public virtual bool SetLowThreshold(int lowThreshold)
        {
            return the_api.Command(nameof(SetLowThreshold), lowThreshold);
        }

        public virtual bool SetMaxAutoColorExposure(int maxExposure)
        {
            return the_api.Command(nameof(SetMaxAutoColorExposure), maxExposure);
        }

        public virtual bool SetMaxScanRate(int maxScanRate)
        {
            return the_api.Command(nameof(SetMaxScanRate), maxScanRate);
        }

        public virtual bool SetMode(VelnonorLaserLineProbeMode mode)
        {
            return the_api.Command(nameof(SetMode), mode);
        }

        public virtual bool SetMovementFilter(double movement)
        {
            return the_api.Command(nameof(SetMovementFilter), movement);
        }

        public virtual bool SetPrecisionMode(PrecisionMode mode, PrecisionWindow customWindow)
        {
            // customWindow is sent whatever mode is chosen; no branch on mode happens here.
            return the_api.Command(nameof(SetPrecisionMode), mode, customWindow);
        }

        public virtual bool SetReflectionFilter(int reflection)
        {
            return the_api.Command(nameof(SetReflectionFilter), reflection);
        }

        public virtual bool SetScanAlgorithm(VelnonorScanAlgorithm scanAlgorithm)
        {
            return the_api.Command(nameof(SetScanAlgorithm), scanAlgorithm);
        }

        public virtual bool SetScanDensity(VelnonorScanDensity scanDensity)
        {
            return the_api.Command(nameof(SetScanDensity), scanDensity);
        }

        public virtual bool SetScanRate(VelnonorScanRate scanRate)
        {
            return the_api.Command(nameof(SetScanRate), scanRate);
        }

        public virtual bool SetSetting(ILaserLineProbeSettings llpSetting)
        {
            // Sends a whole profile in one call, while the single-value setters change one value
            // at a time.
            return the_api.Command(nameof(SetSetting), llpSetting);
        }

        public virtual bool SetWidthThreshold(int widthThreshold)
        {
            return the_api.Command(nameof(SetWidthThreshold), widthThreshold);
        }

        /// <summary>
        /// None of this object's native callbacks carries a payload this wrapper decodes, so no
        /// handler is registered.
        /// </summary>
        private void SetupEvents()
        {
        }

        /// <summary>
        /// Brings the cached fields up to date: the driver writes the current values into this
        /// wrapper. Without an answer the cached values stay as they are.
        /// </summary>
        private void RefreshProperties()
        {
            // Command's bool result is dropped. Because the command string comes from nameof,
            // renaming this private method also changes what the driver is asked to do.
            the_api.Command(nameof(RefreshProperties), this);
        }
    }
}
