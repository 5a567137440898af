using System;

namespace InTouch.IPC.Common
{
    /// <summary>
    /// Where the InTouch programs meet: the MQTT broker on this machine and the channel every
    /// program listens to. INTOUCH_IPC_HOST and INTOUCH_IPC_PORT point them at another broker.
    /// </summary>
    public static class Broadcast
    {
        public static string HostName => Environment.GetEnvironmentVariable("INTOUCH_IPC_HOST") is { Length: > 0 } host ? host : "127.0.0.1";

        public static int Port => int.TryParse(Environment.GetEnvironmentVariable("INTOUCH_IPC_PORT"), out var port) ? port : 1883;

        public static string DefaultChannel => "InTouch";

        /// <summary>
        /// The MQTT topic of a message type on a channel: "&lt;channel&gt;/&lt;type name&gt;".
        /// </summary>
        internal static string Topic(string channel, Type messageType) => $"{channel}/{messageType.Name}";
    }
}
