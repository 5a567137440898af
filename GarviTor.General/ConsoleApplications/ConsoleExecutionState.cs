using System;
using System.Runtime.InteropServices;

namespace GarviTor.General.ConsoleApplications
{
    /// <summary>
    /// Keeps the machine from going to sleep while a long tool run is in progress. Only Windows
    /// offers this per thread; elsewhere the calls do nothing.
    /// </summary>
    public static class ConsoleExecutionState
    {
        [Flags]
        private enum ExecutionState : uint
        {
            SystemRequired = 0x00000001,
            Continuous = 0x80000000
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern ExecutionState SetThreadExecutionState(ExecutionState flags);

        public static void RemainActiveDuringSleep()
        {
            if (OperatingSystem.IsWindows())
            {
                SetThreadExecutionState(ExecutionState.Continuous | ExecutionState.SystemRequired);
            }
        }

        public static void Reset()
        {
            if (OperatingSystem.IsWindows())
            {
                SetThreadExecutionState(ExecutionState.Continuous);
            }
        }
    }
}
