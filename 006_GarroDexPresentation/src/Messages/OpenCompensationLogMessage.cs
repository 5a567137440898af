/*
 * Message holding one sender object, assigned in the constructor and never changed.
 */
namespace GarroDex.Presentation.Messages
{
    public class OpenCompensationLogMessage
    {
        public OpenCompensationLogMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
