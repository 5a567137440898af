/*
 * Configures the base encoder-reference dialog for this arm with a fixed "QuantumMax" image and
 * fixed probe keys. Only the encoder cap depends on the requested count.
 */
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
    public class ReferenceEncodersQuantumMaxViewModel : ReferenceEncodersBaseViewModel
    {
        public override string ArmImage { get { return "QuantumMax"; } }

        protected override int MaxNumberOfEncoders
        {
            // With 7 or more encoders requested the cap is 7, otherwise 6; for example, 8
            // requested creates 7 encoders.
            get { return NumberOfEncoders >= 7 ? 7 : 6; }
        }

        protected override IntelligentProbeViewModel CreateIProbe()
        {
            return new IntelligentProbeViewModel("M_IProbe_Broken", "M_IProbe_Detached", ProbeStatus.Ok);
        }

        protected override EncoderViewModel CreateEncoderViewModel(int encoderId)
        {
            // Ids are zero-based but keys are one-based, so encoder 0 uses "M_Enc1", "M_Enc1_ok"
            // and the other suffixes.
            var id = encoderId + 1;
            return new EncoderViewModel(encoderId, false, 0)
            {
                EncoderImage = string.Format("M_Enc{0}", id),
                EncoderReferencedImage = string.Format("M_Enc{0}_ok", id),
                EncoderEndStopWarningImage = string.Format("M_Enc{0}_EndStop", id),
                EncoderStressWarningImage = string.Format("M_Enc{0}_Stress", id),
                EncoderWidth = ArmImageWidth,
                EncoderHeight = ArmImageHeight
            };
        }
    }
}
