/*
 * Checks the command line, hides the console, installs the driver from an embedded installer when
 * needed, then, with the service stopped, copies embedded vendor libraries and starts the service
 * again. FileLogger is initialized with a fresh session id before anything is logged. Exit code -1
 * means invalid parameters or an unexpected exception. Installer failures only add a warning, so
 * any run that reaches the end returns 0.
 */
using Velnonor.Licensing.HASPDriverDeploy.Utils;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace VELNONOR.Licensing.HASPDriverDeploy
{
    public class Program
    {
        /// <summary>
        /// Matched exactly and case-sensitively by Array.IndexOf, and the argument right after it
        /// is taken as the vendor code.
        /// </summary>
        private const string VenderCodeParameterKey = "-vendorcode";
        private const int SwHide = 0;
        private static string _sessionId;

        [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Installation entry point.
        /// </summary>
        /// <param name="args">Entry parameters</param>
        /// <returns>Result</returns>
        public static int Main(string[] args)
        {
            var warnings = false;
            try
            {
                _sessionId = Guid.NewGuid().ToString();
                // Must come before every Write call, because FileLogger drops messages until it is
                // initialized.
                FileLogger.Initialize(_sessionId);
                FileLogger.WriteInfo($"Parameters: {string.Join(" ", args)}");

                var run_parameters = ValidateParameters(args);
                if (!run_parameters.HasValidParameters)
                {
                    FileLogger.WriteWarning("Failed to install due to invalid parameters.");
                    return -1;
                }

                // Runs only after the parameters pass, so a rejected run keeps its console
                // visible.
                RunOnSilentMode();

                if (!HaspDriverInstaller.Install())
                {
                    FileLogger.WriteWarning("Failed to install HASP Driver.");
                    warnings = true;
                }

                // Vendor libraries are written while the service is stopped; RestartService then
                // starts it even if it was not running before the run.
                HaspDriverInstaller.StopService();

                // An empty code makes VendorLibrariesInstaller consider libraries for every vendor
                // code.
                if (!VendorLibrariesInstaller.Install(run_parameters.HasVendorCode ? run_parameters.VendorCode : string.Empty))
                {
                    FileLogger.WriteWarning("Failed to install Vendor libraries.");
                    warnings = true;
                }

                HaspDriverInstaller.RestartService();
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Failed: {ex.Message}. Stack Trace: {ex.StackTrace}");
                return -1;
            }

            if (warnings)
            {
                FileLogger.WriteInfo($"HASP Driver Deploy installation complete with WARNINGS.");
            }

            FileLogger.WriteInfo($"HASP Driver Deploy installation complete.");
            return 0;
        }

        /// <summary>
        /// No arguments, or arguments without the switch, are valid with no code; the switch
        /// followed by nothing or by an empty string is invalid. Example: {-vendorcode, 1234} gives
        /// valid with code 1234, while {-vendorcode} alone gives invalid. Whatever follows the
        /// switch, even another flag, becomes the code.
        /// </summary>
        private static DeployParameters ValidateParameters(string[] args)
        {
            var result = true;
            var hasVendorCode = false;
            var vendorCode = string.Empty;

            if (args.Any())
            {
                hasVendorCode = HasParameter(args, VenderCodeParameterKey);

                if (hasVendorCode)
                {
                    vendorCode = GetParameterValue(args, VenderCodeParameterKey);
                    result = !string.IsNullOrEmpty(vendorCode);
                    if (!result)
                    {
                        FileLogger.WriteError($"Unknown parameters. Please use {VenderCodeParameterKey} <vendorcode>.");
                    }
                }
            }

            return new DeployParameters(result, hasVendorCode, vendorCode);
        }

        private static bool HasParameter(string[] args, string parameterName)
        {
            var parameterNameIndex = Array.IndexOf(args, parameterName);
            return parameterNameIndex != -1;
        }

        /// <summary>
        /// Uses the first occurrence of the name and returns empty when the name is the last
        /// argument.
        /// </summary>
        private static string GetParameterValue(string[] args, string parameterName)
        {
            var parameterNameIndex = Array.IndexOf(args, parameterName);
            if (parameterNameIndex != -1 && args.Length > parameterNameIndex + 1)
            {
                return args[parameterNameIndex + 1];
            }

            return string.Empty;
        }

        /// <summary>
        /// A zero handle means no console is attached, so nothing is hidden; any failure is logged
        /// and the run continues.
        /// </summary>
        private static void RunOnSilentMode()
        {
            try
            {
                var handle = GetConsoleWindow();

                if (handle != IntPtr.Zero)
                {
                    ShowWindow(handle, SwHide);
                }
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Failed to start on silent mode: {ex.Message}");
            }
        }

        /// <summary>
        /// Immutable result of ValidateParameters; VendorCode stays empty unless the switch came
        /// with a value.
        /// </summary>
        private struct DeployParameters
        {
            public DeployParameters(bool hasValidParameters, bool hasVendorCode, string vendorCode)
            {
                HasValidParameters = hasValidParameters;
                HasVendorCode = hasVendorCode;
                VendorCode = vendorCode;
            }

            public bool HasValidParameters { get; }

            public bool HasVendorCode { get; }

            public string VendorCode { get; }
        }
    }
}
