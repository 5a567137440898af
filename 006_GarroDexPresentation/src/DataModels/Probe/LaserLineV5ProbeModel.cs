/*
 * Copies and clones laser-line V5 probe models, adding an accuracy flag and lists of available
 * scan rates and densities to the shared laser-line data. CopyData pushes this model's values into
 * an existing V5 instance and returns false for any other type, while Clone builds a new instance
 * and fills it through CloneData.
 */
namespace GarroDex.Presentation.DataModels.Probe
{
    using System;
    using Interfaces;

    public class LaserLineV5ProbeModel : LaserLineProbeBaseModel
    {
        public bool HighAccuracyMode { get; set; }

        public LlpScanRates[] AvailableScanRates { get; set; }

        public LlpScanDensities[] AvailableScanDensities { get; set; }

        public LaserLineV5ProbeModel()
        {
            Type = ProbeType.LaserLineV5;
        }

        public override bool CopyData(ProbeBaseModel probe)
        {
            if (!(probe is LaserLineV5ProbeModel p))
            {
                return false;
            }

            base.CopyData(p);

            p.HighAccuracyMode = HighAccuracyMode;
            // Cloning the arrays keeps source and target lists independent, and a null list
            // becomes an empty array.
            p.AvailableScanDensities = AvailableScanDensities != null ? (LlpScanDensities[]) AvailableScanDensities.Clone() : new LlpScanDensities[0];
            p.AvailableScanRates = AvailableScanRates != null ? (LlpScanRates[]) AvailableScanRates.Clone() : new LlpScanRates[0];

            if (CustomSetting != null)
            {
                // The target gets a fresh settings object and this model's setting is copied into
                // it, so the two models don't share one settings instance.
                p.CustomSetting = new LlpV5SettingModel();
                CustomSetting.CopyData(p.CustomSetting);
            }

            return true;
        }

        protected override void CloneData(ProbeBaseModel probe)
        {
            var model = probe as LaserLineV5ProbeModel;

            base.CloneData(model);

            model.HighAccuracyMode = HighAccuracyMode;
            model.AvailableScanDensities = AvailableScanDensities != null ? (LlpScanDensities[]) AvailableScanDensities.Clone() : new LlpScanDensities[0];
            model.AvailableScanRates = AvailableScanRates != null ? (LlpScanRates[]) AvailableScanRates.Clone() : new LlpScanRates[0];

            if (CustomSetting != null)
            {
                // The cast requires the setting's Clone to return an LlpV5SettingModel; any other
                // type throws InvalidCastException.
                model.CustomSetting = (LlpV5SettingModel) CustomSetting.Clone();
            }
        }

        public override object Clone()
        {
            var ret = new LaserLineV5ProbeModel();
            CloneData(ret);
            return ret;
        }
    }
}
