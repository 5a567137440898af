/*
 * Carries one sender object that is set in the constructor and read-only afterwards.
 */
namespace GarroDex.Presentation.Messages
{
    public class OpenEditProbeMessage
    {
        public OpenEditProbeMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
