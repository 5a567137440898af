using System;

namespace GarroDex.Dialogs
{
    /// <summary>
    /// Static entry point for managed callers. Every method reads Manager at call time, so a
    /// replacement set through Initialize applies to the next call, not to a dialog already open.
    /// </summary>
    public static class Launcher
    {
        /// <summary>
        /// Starts as the process-backed manager, so the methods work without Initialize. Only
        /// Initialize can change it and it rejects null, so Manager is never null.
        /// </summary>
        public static IDialogManager Manager { get; private set; } = new ProcessDialogManager();

        /// <summary>
        /// Replaces the manager for all later Launcher calls in this process. InteropDialogManager
        /// instances keep their own manager and are not affected.
        /// </summary>
        public static void Initialize(IDialogManager dialogManager)
        {
            // Rejecting null here lets every Show method call Manager without checking it.
            if (dialogManager == null)
            {
                throw new ArgumentNullException(nameof(dialogManager));
            }

            Manager = dialogManager;
        }

        /// <summary>
        /// Shows the probe management window and blocks until the window is closed.
        /// Returns <c>true</c> if changes were made; otherwise, <c>false</c>.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        /// <param name="scaleInMillimeters">The scale, in millimeters, for scaling the display.</param>
        /// <returns><c>true</c> if changes were made; otherwise, <c>false</c>.</returns>
        public static bool ShowProbeManagement(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters)
        {
            // The scale is passed through as given. The process-backed manager writes it to the
            // host command line in the current culture's number format.
            return Manager.ShowProbeManagement(deviceSerialNumber, parentHandle, scaleInMillimeters);
        }

        /// <summary>
        /// Shows the hardware configuration dialog and blocks until the dialog is closed.
        /// Returns <c>true</c> if changes were made; otherwise, <c>false</c>.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowHardwareConfiguration(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowHardwareConfiguration(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the diagnostics dialog and blocks until the dialog is closed.        
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        /// <param name="scaleInMillimeters">The scale, in millimeters, for scaling the display.</param>
        public static bool ShowDiagnostics(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters)
        {
            return Manager.ShowDiagnostics(deviceSerialNumber, parentHandle, scaleInMillimeters);
        }

        /// <summary>
        /// Shows the tilt diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowDiagnosticTilt(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowDiagnosticTilt(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the level diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowDiagnosticLevel(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowDiagnosticLevel(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the base deflection diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowDiagnosticBaseDeflection(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowDiagnosticBaseDeflection(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the temperature graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowTemperatureGraph(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowTemperatureGraph(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the temperature stability dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowTemperatureStability(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowTemperatureStability(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the SPAT dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowSpat(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowSpat(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the arm compensation dialog through Manager and blocks until it is closed. Returns
        /// whatever Manager reports; the default manager returns true only for host exit code 0.
        /// </summary>
        public static bool ShowArmCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowArmCompensation(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the hole compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowHoleCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowHoleCompensation(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the sphere compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowSphereCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowSphereCompensation(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the plane compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public static bool ShowPlaneCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowPlaneCompensation(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the scanner control dialog through Manager and blocks until it is closed,
        /// returning Manager's result unchanged.
        /// </summary>
        public static bool ShowScannerControl(string deviceSerialNumber, IntPtr parentHandle)
        {
            return Manager.ShowScannerControl(deviceSerialNumber, parentHandle);
        }
    }
}
