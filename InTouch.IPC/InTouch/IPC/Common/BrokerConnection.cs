/*
 * Wraps one MQTT client per broker host. Callers run EnsureConnectedAsync before use, which
 * connects lazily and after a drop, lets one caller connect at a time, and returns false instead
 * of throwing. Dispose disconnects, waiting at most five seconds, then frees both objects.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;

namespace InTouch.IPC.Common
{
    /// <summary>
    /// One MQTT client to the broker on a host, connected on first use and again after the broker
    /// went away.
    /// </summary>
    internal sealed class BrokerConnection : IDisposable
    {
        private readonly SemaphoreSlim _connecting = new SemaphoreSlim(1, 1);
        private readonly MqttClientOptions _options;

        public BrokerConnection(string hostName)
        {
            HostName = hostName;
            Client = new MqttClientFactory().CreateMqttClient();
            // The process id plus a fresh GUID keeps client ids apart, even within one process. A
            // clean session means no subscription carries over between connects.
            _options = new MqttClientOptionsBuilder()
                .WithTcpServer(hostName, Broadcast.Port)
                .WithClientId($"intouch-{Environment.ProcessId}-{Guid.NewGuid():N}")
                .WithCleanSession()
                .Build();
        }

        public string HostName { get; }

        public IMqttClient Client { get; }

        /// <summary>
        /// Connects unless connected; returns whether the client is connected afterwards.
        /// </summary>
        public async Task<bool> EnsureConnectedAsync()
        {
            if (Client.IsConnected)
            {
                return true;
            }

            await _connecting.WaitAsync();
            try
            {
                // Checked again after the wait, so a caller queued behind another connect skips a
                // second ConnectAsync.
                if (!Client.IsConnected)
                {
                    await Client.ConnectAsync(_options, CancellationToken.None);
                }

                return true;
            }
            catch (Exception)
            {
                // Any connect failure gives false; the next call tries again.
                return false;
            }
            finally
            {
                _connecting.Release();
            }
        }

        public void Dispose()
        {
            if (Client.IsConnected)
            {
                Client.DisconnectAsync(new MqttClientDisconnectOptionsBuilder().Build(), CancellationToken.None).Wait(TimeSpan.FromSeconds(5));
            }

            Client.Dispose();
            _connecting.Dispose();
        }
    }
}
