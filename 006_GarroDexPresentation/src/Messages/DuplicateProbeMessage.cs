/*
 * Message carrying one sender object, fixed at construction and read-only.
 */
namespace GarroDex.Presentation.Messages
{
    public class DuplicateProbeMessage
    {
        public DuplicateProbeMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
