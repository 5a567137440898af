using System;
using System.Threading.Tasks;

namespace InTouch.IPC.Subscriber.Messaging
{
    /// <summary>
    /// Hands the messages published by the other InTouch programs to the subscribers that read
    /// their type.
    /// </summary>
    public interface IMessageAggregator : IDisposable
    {
        /// <summary>
        /// Subscribes to the default channel of the default host.
        /// </summary>
        Task SubscribeAsync(object subscriber);

        /// <summary>
        /// Completes once the broker confirmed the subscription; when the broker is down, the
        /// subscription is made as soon as it is back.
        /// </summary>
        Task SubscribeAsync(object subscriber, string hostName, string topic);

        Task UnsubscribeAsync(object subscriber);
    }
}
