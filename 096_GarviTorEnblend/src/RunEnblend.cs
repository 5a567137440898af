/*
 * Launches the enblend binary chosen by EnblendInfo with the given arguments and makes up to three
 * attempts. Process output goes to a reporter. Run creates an instance that holds the reporter, so
 * its handler can be passed for both output streams. Every non-empty line is reported with the
 * debug prefix. Lines that do not start with one of the listed warning, info, note or timing
 * prefixes are reported a second time as Enblend messages.
 */
using System;
using System.Diagnostics;
using GarviTor.General.Logging;
using GarviTor.General.ProcessHandling;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.Enblend
{
    public class RunEnblend
    {
        private static String s_VerbosityPrefix = Logger.GetVerbosityPrefix(Logger.Verbosity.Debug);
        private Action<String> m_Reporter;

        public RunEnblend(Action<String> reporter)
        {
            m_Reporter = reporter;
        }

        private void EnblendOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                m_Reporter?.Invoke($"{s_VerbosityPrefix}{sendingProcess}{outLine.Data}");
                WriteErrorsOnly(outLine.Data);
            }
        }

        private void WriteErrorsOnly(String message)
        {
            // The match ignores case, so "WARNING: ..." is suppressed, while a line such as
            // "enblend: error: ..." is passed on.
            if (message.StartsWith("Warning", StringComparison.CurrentCultureIgnoreCase)
                || message.StartsWith("enblend: warning:", StringComparison.CurrentCultureIgnoreCase)
                || message.StartsWith("enblend: info:", StringComparison.CurrentCultureIgnoreCase)
                || message.StartsWith("enblend: note:", StringComparison.CurrentCultureIgnoreCase)
                || message.StartsWith("enblend: timing:", StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            m_Reporter?.Invoke($"Enblend message: {message}");
        }

        public static Boolean Run(String arguments, Action<String> reporter, out String errorMessage)
        {
            errorMessage = "";

            // This call may rewrite arguments by adding the wine prefix, so the logged and
            // executed arguments are the adjusted ones.
            if (EnblendInfo.ResourcesFound(out var binaryToCall, ref arguments) == false)
            {
                errorMessage = "Could not locate enblend executable.";
                return false;
            }
            reporter?.Invoke(s_VerbosityPrefix + "Calling " + binaryToCall + ":" + arguments);

            RunEnblend runEnblend = new RunEnblend(reporter);

            // Trace: the first failure leaves 2 and reports a retry, the second leaves 1 and
            // retries, and the third reaches 0 and leaves the loop with no retry message.
            int tryCount = 3;
            Int32 exitCode = -1;
            while (tryCount > 0)
            {
                if (RunProcess.CreateAndRunProcess(binaryToCall, arguments, runEnblend.EnblendOutputHandler, runEnblend.EnblendOutputHandler, reporter, ref exitCode))
                {
                    return true;
                }
                if (--tryCount > 0)
                {
                    reporter?.Invoke("Retrying Enblend");
                }
            }
            // exitCode comes from the last attempt and stays -1 unless the process runner set it.
            errorMessage = $"Enblend failed with code {exitCode}.";
            return false;
        }
    }
}
