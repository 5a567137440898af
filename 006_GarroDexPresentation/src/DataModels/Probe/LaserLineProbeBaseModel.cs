/*
 * Adds laser-line probe fields to the probe base model and copies them onto another probe of this
 * family. CopyData returns false when the target is the wrong type, while CloneData casts without
 * checking. Both run the base copy first and then assign the shared fields. Each target gets its
 * own array of available algorithms, and an empty one when the source has none, so changing one
 * probe's array leaves the other untouched.
 */
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Probe
{
    public abstract class LaserLineProbeBaseModel : ProbeBaseModel
    {
        public override bool CopyData(ProbeBaseModel probe)
        {
            if(!(probe is LaserLineProbeBaseModel laserLineV6ProbeModel))
                return false;

            base.CopyData(laserLineV6ProbeModel);

            laserLineV6ProbeModel.SerialNumber = SerialNumber;
            laserLineV6ProbeModel.Model = Model;
            laserLineV6ProbeModel.A = A;
            laserLineV6ProbeModel.B = B;
            laserLineV6ProbeModel.C = C;
            laserLineV6ProbeModel.FirmwareVersion = FirmwareVersion;
            laserLineV6ProbeModel.RangeFinderOnOff = RangeFinderOnOff;
            laserLineV6ProbeModel.ShowVisibleLight = ShowVisibleLight;
            // Array.Clone gives the target a new array holding the same elements, so resizing or
            // replacing entries on one probe does not show up on the other.
            laserLineV6ProbeModel.AvailableAlgorithms = AvailableAlgorithms is not null ? (LlpScanAlgorithms[]) AvailableAlgorithms.Clone() : new LlpScanAlgorithms[0];

            return true;
        }

        protected override void CloneData(ProbeBaseModel probe)
        {
            base.CloneData(probe);

            // probe must be a LaserLineProbeBaseModel, otherwise this cast throws
            // InvalidCastException.
            var laserLineV6ProbeModel = (LaserLineProbeBaseModel) probe;

            laserLineV6ProbeModel.Model = Model;
            laserLineV6ProbeModel.A = A;
            laserLineV6ProbeModel.B = B;
            laserLineV6ProbeModel.C = C;
            laserLineV6ProbeModel.RangeFinderOnOff = RangeFinderOnOff;
            laserLineV6ProbeModel.ShowVisibleLight = ShowVisibleLight;
            laserLineV6ProbeModel.FirmwareVersion = FirmwareVersion;
            laserLineV6ProbeModel.AvailableAlgorithms = AvailableAlgorithms is not null ? (LlpScanAlgorithms[]) AvailableAlgorithms.Clone() : new LlpScanAlgorithms[0];
        }

        public string Model { get; set; }
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public bool RangeFinderOnOff { get; set; }
        public bool ShowVisibleLight { get; set; }
        public string FirmwareVersion { get; set; }
        public LlpScanAlgorithms[] AvailableAlgorithms { get; set; }
        /// <summary>
        /// Neither copy method here touches CustomSetting; LaserLineV6ProbeModel copies it in its
        /// own overrides.
        /// </summary>
        public LlpBaseSettingModel CustomSetting { get; set; }
    }
}
