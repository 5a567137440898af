/*
 * Holds no fields; sending an instance is the whole signal.
 */
namespace GarroDex.Presentation.Messages
{
    public class CancelCalibrationRequestedMessage
    {
    }
}
