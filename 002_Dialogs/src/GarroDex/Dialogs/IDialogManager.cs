using System;
using System.Runtime.InteropServices;

namespace GarroDex.Dialogs
{
    /// <summary>
    /// An interface that provides COM-enabled methods to show application user interface.
    /// </summary>
    [Guid("3071FBF7-7FBF-4394-9683-1660A128C37C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IDialogManager
    {
        /// <summary>
        /// Shows the probe management window and blocks until the window is closed.
        /// Returns <c>true</c> if changes were made; otherwise, <c>false</c>.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        /// <param name="scaleInMillimeters">The scale, in millimeters, for scaling the display.</param>
        /// <returns><c>true</c> if changes were made; otherwise, <c>false</c>.</returns>
        bool ShowProbeManagement(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters);

        /// <summary>
        /// Shows the hardware configuration dialog and blocks until the dialog is closed.
        /// Returns <c>true</c> if changes were made; otherwise, <c>false</c>.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowHardwareConfiguration(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the diagnostics dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        /// <param name="scaleInMillimeters">The scale, in millimeters, for scaling the display.</param>
        bool ShowDiagnostics(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters);

        /// <summary>
        /// Shows the tilt diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowDiagnosticTilt(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the level diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowDiagnosticLevel(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the base deflection diagnostic graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowDiagnosticBaseDeflection(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the temperature graph dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowTemperatureGraph(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the temperature stability dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowTemperatureStability(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the SPAT dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowSpat(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the arm compensation dialog and blocks until it is closed. Returns true when
        /// changes were made; the process-backed implementation reports that as host exit code 0.
        /// The interface is dual with a fixed Guid, so early-bound COM clients depend on member
        /// order and signatures. Inserting or reordering members breaks them.
        /// </summary>
        bool ShowArmCompensation(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the hole compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowHoleCompensation(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the sphere compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowSphereCompensation(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the plane compensation dialog and blocks until the dialog is closed.
        /// </summary>
        /// <param name="deviceSerialNumber">The device serial number.</param>
        /// <param name="parentHandle">The parent window handle.</param>
        bool ShowPlaneCompensation(string deviceSerialNumber, IntPtr parentHandle);

        /// <summary>
        /// Shows the scanner control dialog and blocks until it is closed, returning true when
        /// changes were made, otherwise false. Late-bound callers reach it through IDispatch by
        /// name, and early-bound callers through its slot as the last member.
        /// </summary>
        bool ShowScannerControl(string deviceSerialNumber, IntPtr parentHandle);
    }
}
