/*
 * Starts and stops a leveling routine on the device named by serial number, each call returning a
 * one-byte bool, with readings delivered through LevelUpdate.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface ILevelManager
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool StartLevelRoutine(string garroDexSerialNumber);

        [return: MarshalAs(UnmanagedType.U1)]
        bool StopLevelRoutine(string garroDexSerialNumber);

        event EventHandler<LevelUpdateEventArgs> LevelUpdate;
    }
}
