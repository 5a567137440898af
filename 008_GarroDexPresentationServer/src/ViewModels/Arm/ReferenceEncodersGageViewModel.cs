/*
 * Configures the base encoder-reference dialog for this arm: the "Gage" image, a fixed cap of six
 * encoders, and the image keys for the probe and each encoder.
 */
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
	public class ReferenceEncodersGageViewModel : ReferenceEncodersBaseViewModel
	{
	    public override string ArmImage { get { return "Gage"; } }

	    protected override int MaxNumberOfEncoders { get { return 6; } }

		protected override IntelligentProbeViewModel CreateIProbe()
		{            
            return new IntelligentProbeViewModel("G_IProbe_Broken", "G_IProbe_Detached", ProbeStatus.Ok);
        }

        protected override EncoderViewModel CreateEncoderViewModel(int encoderId)
        {
            // Ids are zero-based but keys are one-based, so encoder 0 uses "G_Enc1", "G_Enc1_ok"
            // and the other suffixes. Sizes are copied from ArmImageWidth and ArmImageHeight.
            var id = encoderId + 1;
            return new EncoderViewModel(encoderId, false, 0)
            {
                EncoderImage = string.Format("G_Enc{0}", id),
                EncoderReferencedImage = string.Format("G_Enc{0}_ok", id),
                EncoderEndStopWarningImage = string.Format("G_Enc{0}_EndStop", id),
                EncoderStressWarningImage = string.Format("G_Enc{0}_Stress", id),
                EncoderWidth = ArmImageWidth,
                EncoderHeight = ArmImageHeight
            };
        }
	}
}
