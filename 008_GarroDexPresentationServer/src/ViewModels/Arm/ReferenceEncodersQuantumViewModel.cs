/*
 * Quantum-arm version of the reference-encoders view model. It picks image resource names and the
 * encoder cap by whether the arm reports at least seven encoders. It also builds the probe model
 * and one model per encoder, each using Quantum-specific image names.
 */
using GarroDex.Presentation.Server.Helpers;
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
    public class ReferenceEncodersQuantumViewModel : ReferenceEncodersBaseViewModel
    {
        public override string ArmImage
        {
            get
            {
                // For example, eight encoders give "Quantum7" and six give "Quantum"; the cap
                // below uses the same threshold, 7 or 6.
                if (NumberOfEncoders >= 7)
                {
                    return "Quantum7";
                }

                return "Quantum";
            }
        }

        protected override int MaxNumberOfEncoders
        {
            get
            {
                if (NumberOfEncoders >= 7)
                {
                    return 7;
                }

                return 6;
            }
        }

        /// <summary>
        /// The probe model starts with status Ok; the seven-encoder layout selects the "Q_7_"
        /// broken and detached images.
        /// </summary>
        protected override IntelligentProbeViewModel CreateIProbe()
        {
            return new IntelligentProbeViewModel(
                (NumberOfEncoders < 7) ? "Q_IProbe_Broken" : "Q_7_IProbe_Broken",
                (NumberOfEncoders < 7) ? "Q_IProbe_Detached" : "Q_7_IProbe_Detached",
                ProbeStatus.Ok);
        }

        protected override EncoderViewModel CreateEncoderViewModel(int encoderId)
        {
            // Image names use the one-based number: encoderId 0 gives "Q_Enc1", "Q_Enc1_ok",
            // "Q_Enc1_EndStop" and "Q_Enc1_Stress". Each encoder image is sized to the whole arm
            // image.
            int encoderNumber = encoderId + 1;

            return new EncoderViewModel(encoderId, false, 0)
            {
                EncoderImage = $"Q_Enc{encoderNumber}",
                EncoderReferencedImage = $"Q_Enc{encoderNumber}_ok",
                EncoderEndStopWarningImage = $"Q_Enc{encoderNumber}_EndStop",
                EncoderStressWarningImage = $"Q_Enc{encoderNumber}_Stress",
                EncoderWidth = ArmImageWidth,
                EncoderHeight = ArmImageHeight
            };
        }
    }
}
