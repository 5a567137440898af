/*
 * Configures the base encoder-reference dialog for this arm and switches the image, the cap and
 * the probe keys to seven-encoder variants when NumberOfEncoders is at least 7. These branches
 * work because the base InitializeModel stores NumberOfEncoders before it calls CreateIProbe and
 * reads the cap.
 */
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
	public class ReferenceEncodersPlatinumViewModel : ReferenceEncodersBaseViewModel
	{
        public override string ArmImage 
        { 
            get 
            {
                return NumberOfEncoders >= 7 
                    ? "Platinum7" 
                    : "Platinum"; 
            } 
        }

	    protected override int MaxNumberOfEncoders
	    {
	        // The cap follows the requested count: 5 requested gives a cap of 6 and 5 encoders,
	        // while 9 requested gives a cap of 7 and 7 encoders.
	        get { return NumberOfEncoders >= 7 ? 7 : 6; }
	    }

		protected override IntelligentProbeViewModel CreateIProbe()
		{            
            return new IntelligentProbeViewModel(NumberOfEncoders < 7 ? "P_IProbe_Broken" : "P_7_IProbe_Broken", 
                NumberOfEncoders < 7 ? "P_IProbe_Detached" : "P_7_IProbe_Detached", 
                ProbeStatus.Ok);
        }
        

        protected override EncoderViewModel CreateEncoderViewModel(int encoderId)
        {
            // Encoder keys do not depend on the count; encoder 0 uses "P_Enc1" and its suffixed
            // variants.
            var id = encoderId + 1;
            return new EncoderViewModel(encoderId, false, 0)
            {
                EncoderImage = string.Format("P_Enc{0}", id),
                EncoderReferencedImage = string.Format("P_Enc{0}_ok", id),
                EncoderEndStopWarningImage = string.Format("P_Enc{0}_EndStop", id),
                EncoderStressWarningImage = string.Format("P_Enc{0}_Stress", id),
                EncoderWidth = ArmImageWidth,
                EncoderHeight = ArmImageHeight
            };
        }
        
	}
}
