/*
 * Configures the base encoder-reference dialog for this arm. Both the image and the encoder cap
 * switch to their seven-encoder forms once NumberOfEncoders is at least 7, while the probe and
 * encoder keys stay fixed.
 */
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
    public class ReferenceEncodersQuantumSeriesViewModel : ReferenceEncodersBaseViewModel
    {
        public override string ArmImage
        {
            get
            {
                // 7 or more encoders selects "WallE7", and fewer selects "WallE". The cap below
                // follows the same threshold, so 8 requested creates 7 encoders.
                return NumberOfEncoders >= 7
                    ? "WallE7"
                    : "WallE";
            }
        }

        protected override int MaxNumberOfEncoders
        {
            get { return NumberOfEncoders >= 7 ? 7 : 6; }
        }

        protected override IntelligentProbeViewModel CreateIProbe()
        {
            return new IntelligentProbeViewModel("W_IProbe_Broken", "W_IProbe_Detached", ProbeStatus.Ok);
        }


        protected override EncoderViewModel CreateEncoderViewModel(int encoderId)
        {
            // Ids are zero-based but keys are one-based, so encoder 0 uses "W_Enc1", "W_Enc1_ok"
            // and the other suffixes.
            var id = encoderId + 1;
            return new EncoderViewModel(encoderId, false, 0)
            {
                EncoderImage = string.Format("W_Enc{0}", id),
                EncoderReferencedImage = string.Format("W_Enc{0}_ok", id),
                EncoderEndStopWarningImage = string.Format("W_Enc{0}_EndStop", id),
                EncoderStressWarningImage = string.Format("W_Enc{0}_Stress", id),
                EncoderWidth = ArmImageWidth,
                EncoderHeight = ArmImageHeight
            };
        }
    }
}
