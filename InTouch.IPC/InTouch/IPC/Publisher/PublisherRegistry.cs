using InTouch.IPC.Common;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.IPC.Publisher.Messaging;
using StructureMap;

namespace InTouch.IPC.Publisher
{
    /// <summary>
    /// The publisher factory, and the publisher to the default host for those who take one directly.
    /// </summary>
    public class PublisherRegistry : Registry
    {
        public PublisherRegistry()
        {
            For<IMessagePublisherFactory>().Use<MessagePublisherFactory>().Singleton();
            For<IMessagePublisher>().Use("default publisher", ctx => ctx.GetInstance<IMessagePublisherFactory>().GetOrCreateMessagePublisher(Broadcast.HostName));
        }
    }
}
