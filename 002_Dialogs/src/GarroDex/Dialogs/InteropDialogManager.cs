using System;
using System.Runtime.InteropServices;

namespace GarroDex.Dialogs
{
    /// <summary>
    /// Provides a COM-enabled dialog manager class for invocation from COM or other interop.
    /// </summary>
    [Guid("8F3F0D62-C33E-48C2-97B8-E23009BE4474")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("GarroDex.Dialogs.DialogManager")]
    [ComVisible(true)]
    public sealed class InteropDialogManager : IDialogManager
    {
        /// <summary>
        /// Every member forwards unchanged to this instance. With ClassInterfaceType.None, COM
        /// clients see only IDialogManager.
        /// </summary>
        private readonly IDialogManager _decorated;

        /// <summary>
        /// COM activation through the ProgId or Guid uses this parameterless constructor, so it
        /// must stay public. It builds its own process-backed manager and ignores Launcher.Manager,
        /// so Launcher.Initialize does not affect COM callers.
        /// </summary>
        public InteropDialogManager()
            : this(new ProcessDialogManager())
        {
        }

        /// <summary>
        /// Lets a managed caller substitute another implementation. The argument is stored as given
        /// and used for every call.
        /// </summary>
        public InteropDialogManager(IDialogManager decorated)
        {
            _decorated = decorated;
        }

        /// <summary>
        /// Shows the probe management window and blocks until the window is closed.
        /// Returns <c>true</c> if changes were made; otherwise, <c>false</c>.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        /// <param name="scaleInMillimeters">The scale, in millimeters, for scaling the display.</param>
        /// <returns><c>true</c> when changes were made; otherwise, <c>false</c>.</returns>
        public bool ShowProbeManagement(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters)
        {
            // The COM caller is blocked as well: the call does not return until the host program
            // has exited or failed to start.
            return _decorated.ShowProbeManagement(deviceSerialNumber, parentHandle, scaleInMillimeters);
        }

        /// <summary>
        /// Shows the hardware configuration dialog and blocks until the dialog is closed.
        /// Returns <c>true</c> if changes were made; otherwise, <c>false</c>.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowHardwareConfiguration(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowHardwareConfiguration(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the diagnostics dialog and blocks until the dialog is closed.        
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        /// <param name="scaleInMillimeters">The scale, in millimeters, for scaling the display.</param>
        public bool ShowDiagnostics(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters)
        {
            return _decorated.ShowDiagnostics(deviceSerialNumber, parentHandle, scaleInMillimeters);
        }

        /// <summary>
        /// Shows the tilt diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowDiagnosticTilt(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowDiagnosticTilt(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the level diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowDiagnosticLevel(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowDiagnosticLevel(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the base deflection diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowDiagnosticBaseDeflection(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowDiagnosticBaseDeflection(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the temperature graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowTemperatureGraph(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowTemperatureGraph(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the temperature stability dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowTemperatureStability(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowTemperatureStability(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the SPAT dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowSpat(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowSpat(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the arm compensation dialog and blocks until it is closed. With the parameterless
        /// constructor, returns true only when the host program exits with code 0.
        /// </summary>
        public bool ShowArmCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowArmCompensation(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the hole compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowHoleCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowHoleCompensation(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the sphere compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowSphereCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowSphereCompensation(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the plane compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        public bool ShowPlaneCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowPlaneCompensation(deviceSerialNumber, parentHandle);
        }

        /// <summary>
        /// Shows the scanner control dialog and blocks until it is closed. With the parameterless
        /// constructor, returns true only for host exit code 0. A failed launch shows an error box
        /// and returns false.
        /// </summary>
        public bool ShowScannerControl(string deviceSerialNumber, IntPtr parentHandle)
        {
            return _decorated.ShowScannerControl(deviceSerialNumber, parentHandle);
        }
    }
}
