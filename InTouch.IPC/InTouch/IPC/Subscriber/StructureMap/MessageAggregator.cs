/*
 * Routes MQTT messages to subscriber objects, using one broker connection per host name that all
 * subscribers on that host share. Subscribing turns each IReadMessage<T> on the subscriber's type
 * into a Reader, adds it to the shared list and subscribes its topic. Dispatch later matches
 * incoming messages to Readers by host and topic. The list of Readers is what a reconnect
 * subscribes again. All of it sits under one lock, and Dispose cancels a token that stops the
 * reconnect loops and the reconnects after a dropped connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using InTouch.IPC.Common;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;

namespace InTouch.IPC.Subscriber.StructureMap
{
    /// <summary>
    /// Subscribes each IReadMessage&lt;T&gt; of a subscriber to the MQTT topic
    /// "&lt;channel&gt;/&lt;T name&gt;" and calls Read with each message there, decoded from JSON.
    /// </summary>
    internal sealed class MessageAggregator : IMessageAggregator
    {
        /// <summary>
        /// Wait between failed connection attempts in ReconnectAsync; Dispose cuts the wait short.
        /// </summary>
        private static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds(5);

        private readonly object _lock = new object();
        /// <summary>
        /// _lock guards this dictionary and _readers. A connection is created on first use for a
        /// host and kept until Dispose.
        /// </summary>
        private readonly Dictionary<string, BrokerConnection> _connections = new Dictionary<string, BrokerConnection>();
        private readonly List<Reader> _readers = new List<Reader>();
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();

        private sealed record Reader(object Subscriber, string HostName, string Topic, Type MessageType, Action<object> Read);

        public Task SubscribeAsync(object subscriber) =>
            SubscribeAsync(subscriber, Broadcast.HostName, Broadcast.DefaultChannel);

        public async Task SubscribeAsync(object subscriber, string hostName, string topic)
        {
            // A type that implements IReadMessage<A> and IReadMessage<B> yields two Readers, on
            // the topics for A and B in the given channel. A type with neither still gets a
            // connection.
            var readers = subscriber.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReadMessage<>))
                .Select(i => ReaderOf(subscriber, hostName, topic, i))
                .ToList();

            BrokerConnection connection;
            lock (_lock)
            {
                // Readers are added before the broker subscription, so messages arriving right
                // after it are routed and a later reconnect covers them too.
                _readers.AddRange(readers);
                connection = Connection(hostName);
            }

            if (await connection.EnsureConnectedAsync())
            {
                foreach (var reader in readers)
                {
                    await connection.Client.SubscribeAsync(reader.Topic, MqttQualityOfServiceLevel.AtLeastOnce, CancellationToken.None);
                }
            }
            else
            {
                // The call returns at once while the retry runs in the background; the Readers
                // already added are subscribed when it succeeds.
                _ = ReconnectAsync(connection);
            }
        }

        public async Task UnsubscribeAsync(object subscriber)
        {
            List<(BrokerConnection connection, string topic)> unused;
            lock (_lock)
            {
                // Matching is by reference, so a subscriber added twice loses both sets of Readers
                // here.
                var removed = _readers.Where(r => ReferenceEquals(r.Subscriber, subscriber)).ToList();
                _readers.RemoveAll(r => ReferenceEquals(r.Subscriber, subscriber));
                // A topic is dropped at the broker only when no remaining Reader on the same host
                // still uses it.
                unused = removed
                    .Where(r => !_readers.Any(other => other.HostName == r.HostName && other.Topic == r.Topic))
                    .Select(r => (_connections[r.HostName], r.Topic))
                    .Distinct()
                    .ToList();
            }

            foreach (var (connection, topic) in unused.Where(u => u.connection.Client.IsConnected))
            {
                await connection.Client.UnsubscribeAsync(topic, CancellationToken.None);
            }
        }

        public void Dispose()
        {
            // Cancelling first keeps the disconnects caused by disposing from starting new
            // reconnect loops.
            _disposed.Cancel();
            lock (_lock)
            {
                foreach (var connection in _connections.Values)
                {
                    connection.Dispose();
                }

                _connections.Clear();
                _readers.Clear();
            }
        }

        private static Reader ReaderOf(object subscriber, string hostName, string channel, Type readInterface)
        {
            var messageType = readInterface.GetGenericArguments()[0];
            var read = readInterface.GetMethod(nameof(IReadMessage<object>.Read));
            return new Reader(subscriber, hostName, Broadcast.Topic(channel, messageType), messageType, message =>
            {
                try
                {
                    read.Invoke(subscriber, new[] { message });
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    // The subscriber's own exception propagates in place of the reflection
                    // wrapper.
                    throw e.InnerException;
                }
            });
        }

        private BrokerConnection Connection(string hostName)
        {
            if (!_connections.TryGetValue(hostName, out var connection))
            {
                connection = new BrokerConnection(hostName);
                // The handlers are attached once, when the connection is created. The host name
                // lets Dispatch tell apart messages on equal topics from different brokers.
                connection.Client.ApplicationMessageReceivedAsync += e => Dispatch(hostName, e.ApplicationMessage);
                connection.Client.DisconnectedAsync += e =>
                {
                    // Only the loss of a working connection starts a reconnect, since a failed
                    // attempt is already handled by the loop that made it.
                    if (e.ClientWasConnected && !_disposed.IsCancellationRequested)
                    {
                        _ = ReconnectAsync(connection);
                    }

                    return Task.CompletedTask;
                };
                _connections[hostName] = connection;
            }

            return connection;
        }

        private Task Dispatch(string hostName, MqttApplicationMessage message)
        {
            List<Reader> readers;
            lock (_lock)
            {
                // The matching Readers are copied under the lock, so Read runs without holding it.
                readers = _readers.Where(r => r.HostName == hostName && r.Topic == message.Topic).ToList();
            }

            var json = message.ConvertPayloadToString();
            foreach (var reader in readers)
            {
                // Each Reader gets its own object, decoded as the type it reads.
                reader.Read(JsonConvert.DeserializeObject(json, reader.MessageType));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Retries until the broker answers, then makes the subscriptions of that host again.
        /// </summary>
        private async Task ReconnectAsync(BrokerConnection connection)
        {
            while (!_disposed.IsCancellationRequested && !await connection.EnsureConnectedAsync())
            {
                try
                {
                    await Task.Delay(ReconnectDelay, _disposed.Token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
            }

            List<string> topics;
            lock (_lock)
            {
                // Distinct subscribes a topic shared by several Readers only once.
                topics = _readers.Where(r => r.HostName == connection.HostName).Select(r => r.Topic).Distinct().ToList();
            }

            foreach (var topic in topics)
            {
                await connection.Client.SubscribeAsync(topic, MqttQualityOfServiceLevel.AtLeastOnce, CancellationToken.None);
            }
        }
    }
}
