/*
 * Configures the base encoder-reference dialog for this arm with the "TorraRia" image and
 * "FG_"-prefixed keys for the probe and each encoder.
 */
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
    /// <summary>
    /// Encoder reference dialog for the TorraRia arm, limited to six encoders.
    /// </summary>
    public class ReferenceEncodersTorraRiaViewModel : ReferenceEncodersBaseViewModel
    {
        public override string ArmImage { get { return "TorraRia"; } }

        protected override int MaxNumberOfEncoders { get { return 6; } }

        protected override IntelligentProbeViewModel CreateIProbe()
        {
            return new IntelligentProbeViewModel("FG_IProbe_Broken", "FG_IProbe_Detached", ProbeStatus.Ok);
        }

        protected override EncoderViewModel CreateEncoderViewModel(int encoderId)
        {
            // Ids are zero-based but keys are one-based, so encoder 0 uses "FG_Enc1",
            // "FG_Enc1_ok", "FG_Enc1_EndStop" and "FG_Enc1_Stress". Width and height are copied
            // from ArmImageWidth and ArmImageHeight, which default to 600 by 400.
            var id = encoderId + 1;
            return new EncoderViewModel(encoderId, false, 0)
            {
                EncoderImage = string.Format("FG_Enc{0}", id),
                EncoderReferencedImage = string.Format("FG_Enc{0}_ok", id),
                EncoderEndStopWarningImage = string.Format("FG_Enc{0}_EndStop", id),
                EncoderStressWarningImage = string.Format("FG_Enc{0}_Stress", id),
                EncoderWidth = ArmImageWidth,
                EncoderHeight = ArmImageHeight
            };
        }

    }
}
