/*
 * Configures the base encoder-reference dialog for this arm: the "Edge7" image, a fixed cap of
 * seven encoders, and the image keys for the probe and each encoder.
 */
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
    public class ReferenceEncodersEdgeViewModel : ReferenceEncodersBaseViewModel
    {
        public override string ArmImage { get { return "Edge7"; } }

        protected override int MaxNumberOfEncoders { get { return 7; } }

        protected override IntelligentProbeViewModel CreateIProbe()
        {
            return new IntelligentProbeViewModel("E_IProbe_Broken", "E_IProbe_Detached", ProbeStatus.Ok);
        }

        protected override EncoderViewModel CreateEncoderViewModel(int encoderId)
        {
            // Ids are zero-based but keys are one-based, so encoder 0 uses "E_Enc1", "E_Enc1_ok"
            // and the other suffixes. Sizes are copied from ArmImageWidth and ArmImageHeight.
            var id = encoderId + 1;
            return new EncoderViewModel(encoderId, false, 0)
            {
                EncoderImage = string.Format("E_Enc{0}", id),
                EncoderReferencedImage = string.Format("E_Enc{0}_ok", id),
                EncoderEndStopWarningImage = string.Format("E_Enc{0}_EndStop", id),
                EncoderStressWarningImage = string.Format("E_Enc{0}_Stress", id),
                EncoderWidth = ArmImageWidth,
                EncoderHeight = ArmImageHeight
            };
        }
    }
}
