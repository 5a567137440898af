/*
 * Implements each dialog request by building the matching DialogHostProcess and running it, so
 * every call blocks until the separate host process exits or fails to start. The boolean answer is
 * simply whether Execute returned 0. A host exit code of 0 gives true, while a nonzero exit code,
 * a closed window or a launch error gives false. Only probe management and diagnostics forward a
 * display scale.
 */
using System;

namespace GarroDex.Dialogs
{
    /// <summary>
    /// Internal; outside callers reach it through the default value of Launcher.Manager or through
    /// the parameterless InteropDialogManager constructor.
    /// </summary>
    internal class ProcessDialogManager : IDialogManager
    {
        public bool ShowProbeManagement(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters)
        {
            // For example, a host that exits with code 0 makes Execute return 0 and this method
            // return true; exit code 5 makes Execute return 1 and this method return false.
            return DialogHostProcess.Probes(deviceSerialNumber, parentHandle, scaleInMillimeters).Execute() == 0;
        }

        public bool ShowHardwareConfiguration(string deviceSerialNumber, IntPtr parentHandle)
        {
            // AppendDeviceSerialNumber quotes the serial number, so a value containing spaces
            // reaches the host as a single argument.
            return DialogHostProcess.HardwareConfiguration(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowDiagnostics(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters)
        {
            return DialogHostProcess.Diagnostics(deviceSerialNumber, parentHandle, scaleInMillimeters).Execute() == 0;
        }

        public bool ShowDiagnosticTilt(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.DiagnosticTilt(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowDiagnosticLevel(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.DiagnosticLevel(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowDiagnosticBaseDeflection(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.DiagnosticBaseDeflection(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowTemperatureGraph(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.TemperatureGraph(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowTemperatureStability(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.TemperatureStability(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowSpat(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.Spat(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowArmCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.ArmCompensation(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowHoleCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.HoleCompensation(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowSphereCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.SphereCompensation(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowPlaneCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.PlaneCompensation(deviceSerialNumber, parentHandle).Execute() == 0;
        }

        public bool ShowScannerControl(string deviceSerialNumber, IntPtr parentHandle)
        {
            return DialogHostProcess.ScannerControl(deviceSerialNumber, parentHandle).Execute() == 0;
        }
    }
}
