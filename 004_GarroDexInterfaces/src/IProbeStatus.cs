/*
 * Pairs a success flag with a probe attach state code.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public enum IProbeConnectionStatus
    {
        NotAttached = 0,
        Attached = 1,
        AttachedFlashNotInitialized = 2,
        AttachedEepromNotInitialized = 3,
        AttachedSensor = 4,
        AttachedSensorError = 5
    }

    /// <summary>
    /// Sequential layout keeps Success before Status when the struct is marshaled, so reordering
    /// the fields changes the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IProbeStatus
    {
        public bool Success;
        public IProbeConnectionStatus Status;
    }
}
