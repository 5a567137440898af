using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.StructureMap;
using StructureMap;

namespace InTouch.IPC.Subscriber
{
    /// <summary>
    /// One message aggregator per container, shared by every subscriber.
    /// </summary>
    public class SubscriberRegistry : Registry
    {
        public SubscriberRegistry()
        {
            For<IMessageAggregator>().Use<MessageAggregator>().Singleton();
        }
    }
}
