// Stand-in for the GarroDex native driver layer: the C++ API object the managed wrapper (005)
// holds, which talks to the measuring arm through the driver's server process. No driver server
// and no arm are here, so this stand-in answers as the driver does when its server cannot be
// reached: connecting fails, no arm is listed, no arm command is carried out and no reading comes
// back. Callbacks are kept but never fired, since no arm sends events.
using System;
using System.Collections.Generic;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    public class GarroDexApiSingleton
    {
        private readonly Dictionary<string, Delegate> _callbacks = new Dictionary<string, Delegate>();

        /// <summary>
        /// Handle of the native API object; there is none here.
        /// </summary>
        public IntPtr native_layer = IntPtr.Zero;

        public bool IsConnected { get; private set; }

        /// <summary>
        /// The driver server is not running on this machine, so the client socket cannot connect.
        /// </summary>
        public VelnonorReturnCode Connect()
        {
            IsConnected = false;
            return VelnonorReturnCode.ClientSocketConnectFailed;
        }

        /// <summary>
        /// Returns false: there was no connection to close.
        /// </summary>
        public bool Disconnect()
        {
            var wasConnected = IsConnected;
            IsConnected = false;
            return wasConnected;
        }

        /// <summary>
        /// The arms the driver has detected, with their link type: none.
        /// </summary>
        public Tuple<string, GarroDexConnectionType>[] GetSerialNumbers()
        {
            return new Tuple<string, GarroDexConnectionType>[0];
        }

        /// <summary>
        /// Version of the installed driver: none is installed, so the text is empty.
        /// </summary>
        public string GetDriverVersion()
        {
            return string.Empty;
        }

        /// <summary>
        /// Sends a command to the arm (or the device) this API object serves. Without an arm nothing
        /// carries it out, so the result is false.
        /// </summary>
        public bool Command(string command, params object[] arguments)
        {
            return false;
        }

        /// <summary>
        /// Reads a value from the arm (or the device). Without an arm there is no answer: the
        /// result is false and the value its type's default.
        /// </summary>
        public bool TryRead<T>(string item, out T value, params object[] arguments)
        {
            value = default(T);
            return false;
        }

        /// <summary>
        /// Registers a managed callback for a native event of the given name.
        /// </summary>
        public void RegisterCallback(string name, Delegate callback)
        {
            _callbacks[name] = callback;
        }
    }

    public static class NativeMethods
    {
        /// <summary>
        /// Asks the arm to check its lookup table entry; without an arm nothing is checked.
        /// </summary>
        public static void Check_Lookup_Table(IntPtr api, uint parameter)
        {
        }
    }

    /// <summary>
    /// C runtime functions the wrapper calls.
    /// </summary>
    public static class Module1
    {
        /// <summary>
        /// _time32: seconds since 1970-01-01 UTC as a 32-bit value; a non-zero pointer argument
        /// is not written to here.
        /// </summary>
        public static int _time32(long timer)
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}

namespace std
{
    /// <summary>
    /// Native std::string as passed to callbacks: here a managed string.
    /// </summary>
    public struct gt
    {
        public string Value;

        public override string ToString()
        {
            return Value ?? string.Empty;
        }
    }
}
