/*
 * Runs one named dialog in a separate host executable while the caller waits as if a local modal
 * dialog were open. A static factory per dialog builds a command line, such as Probes
 * -DeviceSerialNumber "X1" -ScaleInMillimeters 2.5, and Execute then shows an empty, transparent,
 * borderless window modally. When that window loads, its handle is appended as -ParentHandle, the
 * host path is read from the App Paths registry key and the host is started. The host's exit code
 * becomes the window's DialogResult, which ShowDialog returns. Execute turns that into 0 for
 * success and 1 for anything else, including launch errors, which are reported in a message box.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;

namespace GarroDex.Dialogs
{
    /// <summary>
    /// Each instance holds one prebuilt command line and one owner handle; instances are created
    /// only through the static factories below.
    /// </summary>
    internal sealed class DialogHostProcess
    {
        /// <summary>
        /// Command text without the parent handle, which can be added only once the placeholder
        /// window exists.
        /// </summary>
        private readonly string _arguments;
        /// <summary>
        /// Native handle of the caller's window; IntPtr.Zero means no owner, and the placeholder
        /// then centers on the screen.
        /// </summary>
        private readonly IntPtr _parentHandle;

        private DialogHostProcess(string arguments, IntPtr parentHandle)
        {
            _arguments = arguments;
            _parentHandle = parentHandle;
        }

        /// <summary>
        /// Blocks until the host process exits or its launch fails. Returns 0 only when ShowDialog
        /// reports true, meaning the host exited with code 0, and returns 1 otherwise.
        /// </summary>
        public int Execute()
        {
            // The window draws nothing visible; it exists to run a modal message loop on this
            // thread and to supply a handle the host can use as its parent.
            var window = new Window
            {
                Width = 200,
                Height = 200,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            var windowInteropHelper = new WindowInteropHelper(window);
            if (_parentHandle != IntPtr.Zero)
            {
                // An owned window stays above its owner, so the placeholder, and the host parented
                // to it, sit over the caller's window.
                windowInteropHelper.Owner = _parentHandle;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // Tag carries the interop helper to OnWindowLoaded, which needs it to read the
            // window's handle.
            window.Tag = windowInteropHelper;
            // The host is started from Loaded rather than before ShowDialog because the handle
            // passed to it exists only once the window has been created.
            window.Loaded += OnWindowLoaded;

            try
            {
                var result = window.ShowDialog();
                // ShowDialog yields a nullable bool, and both false and null map to 1.
                return result != true ? 1 : 0;
            }
            catch (Exception exception)
            {
                // Only exceptions thrown out of ShowDialog itself reach this handler and are
                // reported with code 1000; failures inside the Loaded handler are caught there and
                // reported as 1001.
                var message =
                    $"Failed to start GarroDex.DialogsHost.exe {_arguments} with error: {exception.Message}." +
                    Environment.NewLine +
                    Environment.NewLine +
                    "Please repair the GarroDex USB driver installation and try again.";
                MessageBox.Show(window, message, "Error Code 1000", MessageBoxButton.OK, MessageBoxImage.Error);
                return 1;
            }
        }

        /// <summary>
        /// Runs on the UI thread once the placeholder is shown. It starts the host and arranges for
        /// the host's exit to close the placeholder, which ends ShowDialog in Execute.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs args)
        {
            var window = (Window)sender;
            var windowInteropHelper = (WindowInteropHelper)window.Tag;

            // For example, HardwareConfiguration -DeviceSerialNumber "X1" with a window handle of
            // 6699 becomes HardwareConfiguration -DeviceSerialNumber "X1" -ParentHandle 6699,
            // since an IntPtr formats as a decimal number.
            var arguments = $"{_arguments} -ParentHandle {windowInteropHelper.Handle}";

            try
            {
                // The host's full path is the default, unnamed value of its App Paths key under
                // HKEY_LOCAL_MACHINE. If that key or value is absent, GetValue yields null and the
                // start below fails into the catch.
                string path = (string)Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\GarroDex.DialogsHost.exe",
                    null,
                    null);

                var process = Process.Start(path, arguments);
                // Process raises Exited only when EnableRaisingEvents is true.
                process.EnableRaisingEvents = true;
                // Exited fires on a worker thread, so the handler marshals to the window's
                // dispatcher before touching the window.
                process.Exited += (innerSender, innerArgs) =>
                    window.OnUiThread(() =>
                    {
                        // Setting DialogResult is what makes ShowDialog in Execute return: exit
                        // code 0 becomes true, and any other code becomes false.
                        window.DialogResult = process.ExitCode == 0;
                        window.Close();
                    });
            }
            catch (Exception exception)
            {
                // Loaded already runs on the UI thread, so OnUiThread invokes this block directly.
                window.OnUiThread(() =>
                {
                    var message =
                        $"Failed to start GarroDex.DialogsHost.exe {_arguments} with error: {exception.Message}." +
                        Environment.NewLine +
                        Environment.NewLine +
                        "Please repair the GarroDex USB driver installation and try again.";
                    MessageBox.Show(window, message, "Error Code 1001", MessageBoxButton.OK, MessageBoxImage.Error);
                    // False here makes Execute return 1 without showing a second message box.
                    window.DialogResult = false;
                    window.Close();
                });
            }
        }

        /// <summary>
        /// The factories differ only in the leading dialog name and in whether a scale is appended;
        /// Probes and Diagnostics are the only ones that take a scale.
        /// </summary>
        public static DialogHostProcess Probes(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters)
        {
            // The local function is handed to CreateDialogHostProcess, which runs it once on a
            // fresh builder.
            void Builder(StringBuilder builder) => builder
                .Append("Probes")
                .AppendDeviceSerialNumber(deviceSerialNumber)
                .AppendScaleInMillimeters(scaleInMillimeters);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess HardwareConfiguration(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("HardwareConfiguration")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess Diagnostics(string deviceSerialNumber, IntPtr parentHandle, double scaleInMillimeters)
        {
            void Builder(StringBuilder builder) => builder
                .Append("Diagnostics")
                .AppendDeviceSerialNumber(deviceSerialNumber)
                .AppendScaleInMillimeters(scaleInMillimeters);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess DiagnosticTilt(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("DiagnosticTilt")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess DiagnosticLevel(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("DiagnosticLevel")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess DiagnosticBaseDeflection(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("DiagnosticBaseDeflection")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess TemperatureGraph(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("TemperatureGraph")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess TemperatureStability(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("TemperatureStability")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess Spat(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("Spat")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess ArmCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("ArmCompensation")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess HoleCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("HoleCompensation")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess SphereCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("SphereCompensation")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess PlaneCompensation(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("PlaneCompensation")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        public static DialogHostProcess ScannerControl(string deviceSerialNumber, IntPtr parentHandle)
        {
            void Builder(StringBuilder builder) => builder
                .Append("ScannerControl")
                .AppendDeviceSerialNumber(deviceSerialNumber);

            return CreateDialogHostProcess(parentHandle, Builder);
        }

        /// <summary>
        /// Runs the callback against an empty builder and fixes the resulting text into a new
        /// instance; the parent handle is passed through unchanged.
        /// </summary>
        private static DialogHostProcess CreateDialogHostProcess(IntPtr parentHandle, Action<StringBuilder> callback)
        {
            var builder = new StringBuilder();
            callback(builder);

            return new DialogHostProcess(builder.ToString(), parentHandle);
        }
    }
}
