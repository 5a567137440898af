/*
 * Copies and clones laser-line V1 probe models. CopyData writes this model's state into an
 * existing V1 instance and returns whether the target had that type, while Clone builds a new
 * instance and fills it through CloneData.
 */
namespace GarroDex.Presentation.DataModels.Probe
{
    using Interfaces;

    public class LaserLineV1ProbeModel : LaserLineProbeBaseModel
    {
        public LaserLineV1ProbeModel()
        {
            Type = ProbeType.LaserLineV1;
        }

        public override bool CopyData(ProbeBaseModel probe)
        {
            // Any other probe type is left unchanged and false is returned.
            if (!(probe is LaserLineV1ProbeModel p))
            {
                return false;
            }

            base.CopyData(p);

            // If this model has no custom setting, the target keeps the setting it already had.
            if (CustomSetting != null)
            {
                p.CustomSetting = new LlpV1SettingModel();
                CustomSetting.CopyData(p.CustomSetting); 
            }

            return true;
        }

        protected override void CloneData(ProbeBaseModel probe)
        {
            var model = probe as LaserLineV1ProbeModel;

            base.CloneData(model);

            if (CustomSetting != null)
            {
                model.CustomSetting = (LlpV1SettingModel) CustomSetting.Clone();
            }
        }

        public override object Clone()
        {
            var ret = new LaserLineV1ProbeModel();
            CloneData(ret);
            return ret;
        }
    }
}
