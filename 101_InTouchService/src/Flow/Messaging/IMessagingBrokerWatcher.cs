/*
 * Declares a single Start method that begins the broker watching.
 */
namespace InTouch.Service.Flow.Messaging
{
    public interface IMessagingBrokerWatcher
    {
        void Start();
    }
}
