/*
 * Copies and clones laser-line V4 probe models, holding an accuracy flag and lists of available
 * scan rates and densities besides the shared laser-line data. CopyData overwrites an existing V4
 * instance with this model's values, while Clone produces a new instance through CloneData.
 * Neither shares arrays or the settings object with the source.
 */
namespace GarroDex.Presentation.DataModels.Probe
{
    using System;
    using Interfaces;

    public class LaserLineV4ProbeModel : LaserLineProbeBaseModel
    {
        public bool HighAccuracyMode { get; set; }

        public LlpScanRates[] AvailableScanRates { get; set; }

        public LlpScanDensities[] AvailableScanDensities { get; set; }

        public LaserLineV4ProbeModel()
        {
            Type = ProbeType.LaserLineV4;
        }

        public override bool CopyData(ProbeBaseModel probe)
        {
            if (!(probe is LaserLineV4ProbeModel p))
            {
                return false;
            }

            base.CopyData(p);

            p.HighAccuracyMode = HighAccuracyMode;
            // A null list here becomes an empty array on the target; otherwise the target gets its
            // own array copy of the elements.
            p.AvailableScanDensities = AvailableScanDensities != null ? (LlpScanDensities[]) AvailableScanDensities.Clone() : new LlpScanDensities[0];
            p.AvailableScanRates = AvailableScanRates != null ? (LlpScanRates[]) AvailableScanRates.Clone() : new LlpScanRates[0];

            if (CustomSetting != null)
            {
                p.CustomSetting = new LlpV4SettingModel();
                CustomSetting.CopyData(p.CustomSetting);
            }

            return true;
        }

        protected override void CloneData(ProbeBaseModel probe)
        {
            var model = probe as LaserLineV4ProbeModel;

            base.CloneData(model);

            model.HighAccuracyMode = HighAccuracyMode;
            model.AvailableScanDensities = AvailableScanDensities != null ? (LlpScanDensities[]) AvailableScanDensities.Clone() : new LlpScanDensities[0];
            model.AvailableScanRates = AvailableScanRates != null ? (LlpScanRates[]) AvailableScanRates.Clone() : new LlpScanRates[0];

            if (CustomSetting != null)
            {
                // The cast needs the setting's Clone to return an LlpV4SettingModel, or it throws
                // InvalidCastException.
                model.CustomSetting = (LlpV4SettingModel) CustomSetting.Clone();
            }
        }

        public override object Clone()
        {
            var ret = new LaserLineV4ProbeModel();
            CloneData(ret);
            return ret;
        }
    }
}
