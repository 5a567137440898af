/*
 * Sends any object as a JSON message to an MQTT broker, with one publisher per broker host.
 * MessagePublisherFactory keeps those publishers by host name, and PublishAsync sends on the
 * default channel. PublishByTopicAsync connects on demand and builds the topic from the channel
 * and the payload's runtime type. It answers true only when the broker accepted the message.
 * Disposing the factory disposes every publisher it made, and each publisher disposes its own
 * connection.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using InTouch.IPC.Common;
using InTouch.IPC.Publisher.Abstractions;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;

namespace InTouch.IPC.Publisher.Messaging
{
    /// <summary>
    /// Publishes a message as JSON on the MQTT topic "&lt;channel&gt;/&lt;message type name&gt;", named
    /// after the message's own type.
    /// </summary>
    internal sealed class MessagePublisher : IMessagePublisher
    {
        private readonly BrokerConnection _connection;

        public MessagePublisher(string hostName) => _connection = new BrokerConnection(hostName);

        public Task<bool> PublishAsync<T>(T payload) => PublishByTopicAsync(payload, Broadcast.DefaultChannel);

        public async Task<bool> PublishByTopicAsync<T>(T payload, string topic)
        {
            // No connection means no attempt to publish. The caller gets false, the same answer as
            // a failed send.
            if (!await _connection.EnsureConnectedAsync())
            {
                return false;
            }

            // The runtime type, not T, names the topic. A derived object passed as its base type
            // goes out on the derived type's topic, and only a null payload falls back to T.
            var message = new MqttApplicationMessageBuilder()
                .WithTopic(Broadcast.Topic(topic, payload?.GetType() ?? typeof(T)))
                .WithPayload(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload)))
                .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                .Build();

            try
            {
                var result = await _connection.Client.PublishAsync(message, CancellationToken.None);
                return result.IsSuccess;
            }
            catch (MQTTnet.Exceptions.MqttCommunicationException)
            {
                return false;
            }
        }

        public void Dispose() => _connection.Dispose();
    }

    internal sealed class MessagePublisherFactory : IMessagePublisherFactory
    {
        /// <summary>
        /// The host name is the key, so asking twice for the same host returns the same publisher
        /// and connection.
        /// </summary>
        private readonly ConcurrentDictionary<string, IMessagePublisher> _publishers = new ConcurrentDictionary<string, IMessagePublisher>();

        public IMessagePublisher GetOrCreateMessagePublisher(string hostName) =>
            _publishers.GetOrAdd(hostName, host => new MessagePublisher(host));

        public void Dispose()
        {
            foreach (var publisher in _publishers.Values)
            {
                publisher.Dispose();
            }

            _publishers.Clear();
        }
    }
}
