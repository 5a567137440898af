/*
 * Configures the base encoder-reference dialog for this arm: the "GageMax" image, a fixed cap of
 * six encoders, and the image keys for the probe and each encoder.
 */
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
    public class ReferenceEncodersGageMaxViewModel : ReferenceEncodersBaseViewModel
    {
        public override string ArmImage { get { return "GageMax"; } }

        protected override int MaxNumberOfEncoders { get { return 6; } }

        protected override IntelligentProbeViewModel CreateIProbe()
        {
            return new IntelligentProbeViewModel("GmIProbeBroken", "GmIProbeDetached", ProbeStatus.Ok);
        }

        protected override EncoderViewModel CreateEncoderViewModel(int encoderId)
        {
            // Ids are zero-based but keys are one-based, so encoder 0 uses "GmEnc1", "GmEnc1Ok"
            // and the other suffixes. Sizes are copied from ArmImageWidth and ArmImageHeight.
            var id = encoderId + 1;
            return new EncoderViewModel(encoderId, false, 0)
            {
                EncoderImage = string.Format("GmEnc{0}", id),
                EncoderReferencedImage = string.Format("GmEnc{0}Ok", id),
                EncoderEndStopWarningImage = string.Format("GmEnc{0}EndStop", id),
                EncoderStressWarningImage = string.Format("GmEnc{0}Stress", id),
                EncoderWidth = ArmImageWidth,
                EncoderHeight = ArmImageHeight
            };
        }
    }
}
