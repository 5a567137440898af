/*
 * Adds probe diameter, auxiliary switch settings and hard probe mode to the base probe model. It
 * has two ways to copy. CopyData builds a new editable probe from this one: through the base class
 * it resets the id and names, and it leaves the serial number alone. CloneData copies everything
 * for an exact duplicate. In both paths, the auxiliary switch settings are copied only when the
 * target type is TriggerProbe or SensorProbe.
 */
using System;

namespace GarroDex.Presentation.DataModels.Probe
{
    public class ProbeModel : ProbeBaseModel
    {
        public ProbeModel()
        {
            // A new probe starts with serial number "0". CloneData overwrites it, and CopyData
            // keeps it.
            SerialNumber = "0";
        }

        // Properties
        public double ProbeDiameter { get; set; }
        public bool AuxiliarySwitchModeEnable { get; set; }
        public int AuxiliarySwitchDeBounceTime { get; set; }
        public double AuxiliarySwitchMinimumAssertTime { get; set; }
        public bool IsOnHardProbeMode { get; set; }

        public override bool CopyData(ProbeBaseModel probe)
        {
            // Returns false and changes nothing when the target is not a ProbeModel.
            if (!(probe is ProbeModel subProbe)) return false;

            // The base call runs first because it sets subProbe.Type, which the type check below
            // reads.
            base.CopyData(subProbe);

            subProbe.ProbeDiameter = ProbeDiameter;
            // For other probe types, the target keeps its own auxiliary switch values.
            if (subProbe.Type == Interfaces.ProbeType.TriggerProbe || subProbe.Type == Interfaces.ProbeType.SensorProbe)
            {
                subProbe.AuxiliarySwitchModeEnable = AuxiliarySwitchModeEnable;
                subProbe.AuxiliarySwitchDeBounceTime = AuxiliarySwitchDeBounceTime;
                subProbe.AuxiliarySwitchMinimumAssertTime = AuxiliarySwitchMinimumAssertTime;
            }

            return true;
        }

        /// <summary>
        /// Expects a ProbeModel. Clone always passes a new one.
        /// </summary>
        protected override void CloneData(ProbeBaseModel probe)
        {
            var subProbe = probe as ProbeModel;
            base.CloneData(subProbe);

            subProbe.ProbeDiameter = ProbeDiameter;
            // Only this copy path carries IsOnHardProbeMode; CopyData does not.
            subProbe.IsOnHardProbeMode = IsOnHardProbeMode;
            if (subProbe.Type == Interfaces.ProbeType.TriggerProbe || subProbe.Type == Interfaces.ProbeType.SensorProbe)
            {
                subProbe.AuxiliarySwitchModeEnable = AuxiliarySwitchModeEnable;
                subProbe.AuxiliarySwitchDeBounceTime = AuxiliarySwitchDeBounceTime;
                subProbe.AuxiliarySwitchMinimumAssertTime = AuxiliarySwitchMinimumAssertTime;
            }

        }

        public override object Clone()
        {
            var subProbe = new ProbeModel();
            CloneData(subProbe);
            return subProbe;
        }
    }
}
