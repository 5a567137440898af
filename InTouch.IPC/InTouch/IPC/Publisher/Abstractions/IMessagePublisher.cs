using System;
using System.Threading.Tasks;

namespace InTouch.IPC.Publisher.Abstractions
{
    /// <summary>
    /// Sends messages to the other InTouch programs through the broker of one host.
    /// </summary>
    public interface IMessagePublisher : IDisposable
    {
        /// <summary>
        /// Sends on the default channel; false when the broker could not be reached.
        /// </summary>
        Task<bool> PublishAsync<T>(T payload);

        /// <summary>
        /// Sends on the given channel, read only by the subscribers of that channel.
        /// </summary>
        Task<bool> PublishByTopicAsync<T>(T payload, string topic);
    }

    public interface IMessagePublisherFactory : IDisposable
    {
        /// <summary>
        /// One publisher per host, made on first request.
        /// </summary>
        IMessagePublisher GetOrCreateMessagePublisher(string hostName);
    }
}
