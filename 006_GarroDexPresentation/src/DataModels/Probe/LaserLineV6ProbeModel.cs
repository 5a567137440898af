/*
 * Models a version-6 laser-line probe, adding precision, mode, LED, colour and scan rate and
 * density settings to the laser-line base. CopyData writes this probe's values into an existing V6
 * probe. Clone builds a fresh probe and fills it through CloneData. Both paths call the base class
 * first, so the probe-wide and laser-line fields are set before the V6 ones, and both give the
 * target new arrays. They differ on the custom setting: CopyData builds a new LlpV6SettingModel
 * and fills it through the setting's CopyData, which leaves names and flags out, while CloneData
 * stores a full Clone of the setting.
 */
using System;
using GarroDex.Interfaces;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels.Probe;

namespace GarroDex.Presentation.DataModels.Probe
{
    public class LaserLineV6ProbeModel : LaserLineProbeBaseModel
    {
        public LaserLineV6ProbeModel()
        {
            // Setting Type here means every instance, including the ones Clone creates, reports
            // LaserLineV6 without CloneData having to copy it.
            Type = ProbeType.LaserLineV6;
        }

        public override bool CopyData(ProbeBaseModel probe)
        {
            // Any other probe type, including other laser-line subclasses, gets false and is left
            // unchanged.
            if (!(probe is LaserLineV6ProbeModel laserLineV6ProbeModel))
                return false;

            base.CopyData(laserLineV6ProbeModel);
            laserLineV6ProbeModel.RangeFinderLaserOnOff = RangeFinderLaserOnOff;
            laserLineV6ProbeModel.PrecisionMode = PrecisionMode;
            laserLineV6ProbeModel.PrecisionWindow = PrecisionWindow;
            laserLineV6ProbeModel.Mode = Mode;
            laserLineV6ProbeModel.LedEnabled = LedEnabled;
            laserLineV6ProbeModel.ColorAlgorithm = ColorAlgorithm;
            laserLineV6ProbeModel.ColorExposure = ColorExposure;
            laserLineV6ProbeModel.ColorBrightness = ColorBrightness;
            laserLineV6ProbeModel.ColorMaxAutoExposure = ColorMaxAutoExposure;
            laserLineV6ProbeModel.ColorMaxGain = ColorMaxGain;
            // A null source array becomes an empty array on the target, so after a copy these
            // arrays are never null.
            laserLineV6ProbeModel.AvailableScanDensities = AvailableScanDensities is not null ? (LlpScanDensities[]) AvailableScanDensities.Clone() : new LlpScanDensities[0];
            laserLineV6ProbeModel.AvailableScanRates = AvailableScanRates is not null ? (LlpScanRates[]) AvailableScanRates.Clone() : new LlpScanRates[0];

            // When the source has no custom setting, the target keeps whatever custom setting it
            // already had; it is not cleared.
            if (CustomSetting != null)
            {
                // A new setting object is made first so the target never shares the source's
                // instance. The setting's CopyData moves Id, AlgorithmsId, Exposure and the V6
                // fields but not Name, OriginalName, IsCustomSetting or IsCurrentSetting, so those
                // stay at their defaults on the new object.
                laserLineV6ProbeModel.CustomSetting = new LlpV6SettingModel();
                CustomSetting.CopyData(laserLineV6ProbeModel.CustomSetting);
            }

            return true;
        }

        protected override void CloneData(ProbeBaseModel probe)
        {
            // CloneData has no result to report failure through, so a wrong target type throws
            // instead of returning false.
            if (!(probe is LaserLineV6ProbeModel laserLineV6ProbeModel))
                throw new ArgumentException($"{nameof(probe)} must be of type {typeof(LaserLineV6ProbeModel)}");

            base.CloneData(laserLineV6ProbeModel);

            laserLineV6ProbeModel.RangeFinderLaserOnOff = RangeFinderLaserOnOff;
            laserLineV6ProbeModel.PrecisionMode = PrecisionMode;
            laserLineV6ProbeModel.PrecisionWindow = PrecisionWindow;
            laserLineV6ProbeModel.Mode = Mode;
            laserLineV6ProbeModel.LedEnabled = LedEnabled;
            laserLineV6ProbeModel.ColorAlgorithm = ColorAlgorithm;
            laserLineV6ProbeModel.ColorExposure = ColorExposure;
            laserLineV6ProbeModel.ColorBrightness = ColorBrightness;
            laserLineV6ProbeModel.ColorMaxAutoExposure = ColorMaxAutoExposure;
            laserLineV6ProbeModel.ColorMaxGain = ColorMaxGain;
            laserLineV6ProbeModel.AvailableScanDensities = AvailableScanDensities is not null ? (LlpScanDensities[]) AvailableScanDensities.Clone() : new LlpScanDensities[0];
            laserLineV6ProbeModel.AvailableScanRates = AvailableScanRates is not null ? (LlpScanRates[]) AvailableScanRates.Clone() : new LlpScanRates[0];

            // For a Clone target this leaves CustomSetting null when the source has none. The cast
            // throws InvalidCastException if the setting is not an LlpV6SettingModel.
            if (CustomSetting is not null)
                laserLineV6ProbeModel.CustomSetting = (LlpV6SettingModel) CustomSetting.Clone();
        }

        /// <summary>
        /// The new instance already has its Type set by the constructor; CloneData then fills every
        /// other field.
        /// </summary>
        public override object Clone()
        {
            var cloneModel = new LaserLineV6ProbeModel();
            CloneData(cloneModel);
            return cloneModel;
        }

        public PrecisionMode PrecisionMode { get; set; }
        public PrecisionWindow PrecisionWindow { get; set; }
        public LlpScanRates[] AvailableScanRates { get; set; }
        public LlpScanDensities[] AvailableScanDensities { get; set; }
        public bool RangeFinderLaserOnOff { get; set; }
        public VelnonorLaserLineProbeMode Mode { get; set; }
        public bool LedEnabled { get; set; }
        public int ColorExposure { get; set; }
        public int ColorBrightness { get; set; }
        public int ColorMaxAutoExposure { get; set; }
        public ColorAlgorithm ColorAlgorithm { get; set; }
        public int ColorMaxGain { get; set; }
    }
}
