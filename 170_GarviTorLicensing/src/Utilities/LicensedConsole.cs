using System;
using GarviTor.General.Logging;
using GarviTor.Licensing.AuthenticatorLicensing;

namespace GarviTor.Licensing.Utilities
{
    /// <summary>
    /// Base of the licensed command-line tools: console output, the licence check for the tool's
    /// product, and ending the process with its exit code.
    /// </summary>
    public class LicensedConsole
    {
        private readonly ApplicationLicenceInfo m_ApplicationLicenceInfo;

        protected Logger m_Logger;

        public LicensedConsole(ApplicationLicenceInfo applicationLicenceInfo)
        {
            m_ApplicationLicenceInfo = applicationLicenceInfo;
            m_Logger = new Logger(applicationLicenceInfo.ApplicationTitle);
        }

        /// <summary>
        /// 0 shows progress messages only; 1 or more also shows the messages marked as debug.
        /// </summary>
        public int VerbosityLevel { get; set; }

        /// <summary>
        /// Reports progress on standard output (debug-marked messages only when verbose).
        /// </summary>
        public void ProgressUpdater(string message)
        {
            if (VerbosityLevel < 1 && message != null && message.StartsWith(Logger.GetVerbosityPrefix(Logger.Verbosity.Debug), StringComparison.Ordinal))
            {
                return;
            }

            WriteToStdOut(message);
        }

        public void WriteToStdOut(string message)
        {
            Console.Out.WriteLine(message);
        }

        public void WriteToStdErr(string message)
        {
            Console.Error.WriteLine(message);
        }

        public void SkipLine()
        {
            Console.Out.WriteLine();
        }

        /// <summary>
        /// Prints the message (if any) and ends the process with exit code 0.
        /// </summary>
        public void Exit(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                WriteToStdOut(message);
            }

            EndProcess(0);
        }

        /// <summary>
        /// Prints the message (if any) on standard error and ends the process with exit code 1.
        /// </summary>
        public void ExitWithError(string message)
        {
            ExitWithSpecificError(1, message);
        }

        /// <summary>
        /// Prints the message (if any) on standard error and ends the process with the exit code.
        /// </summary>
        public void ExitWithSpecificError(int exitCode, string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                WriteToStdErr(message);
            }

            EndProcess(exitCode);
        }

        /// <summary>
        /// True when the tool's product is licensed for the binary release date; otherwise false
        /// with the reason.
        /// </summary>
        public bool CheckLicensing(string binaryReleaseDate, out string errorMessage)
        {
            return LicenceChecks.CheckLicensing(m_ApplicationLicenceInfo, binaryReleaseDate, out errorMessage);
        }

        /// <summary>
        /// The check with a choice of licensing: the classic (Wibu) licence, or the licence server
        /// set up through AuthenticatorLicensing.
        /// </summary>
        public bool CheckLicensing(string binaryReleaseDate, ref string errorMessage, bool useClassicLicensing, LICENSE_STATUS invalidLicenseErrorCode)
        {
            if (useClassicLicensing)
            {
                return CheckLicensing(binaryReleaseDate, out errorMessage);
            }

            return AuthenticatorLicensing.AuthenticatorLicensing.CheckLicence(invalidLicenseErrorCode, out errorMessage);
        }

        private static void EndProcess(int exitCode)
        {
            Console.Out.Flush();
            Console.Error.Flush();
            Environment.Exit(exitCode);
        }
    }
}
