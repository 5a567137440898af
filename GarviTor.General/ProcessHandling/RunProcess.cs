/*
 * Runs an external program to completion through System.Diagnostics.Process. Each public overload
 * passes to Run, differing only in the line handlers and reporter it supplies. The out overloads
 * first set the exit code to 0, while the ref overload leaves the caller's value as it was if the
 * start fails. Only streams with a handler are redirected, and they are read asynchronously line
 * by line while Run waits for the exit.
 */
using System;
using System.Diagnostics;

namespace GarviTor.General.ProcessHandling
{
    /// <summary>
    /// Starts an external program, waits for it to end and reports its exit code. A run succeeds
    /// when the program starts and exits with code 0; a program that cannot be started leaves the
    /// exit code at 0 and fails.
    /// </summary>
    public static class RunProcess
    {
        public static bool CreateAndRunProcess(string executablePath, string arguments, out int exitCode)
        {
            exitCode = 0;
            return Run(executablePath, arguments, null, null, null, ref exitCode);
        }

        /// <summary>
        /// The program's output and error lines are passed to the reporter.
        /// </summary>
        public static bool CreateAndRunProcess(string executablePath, string arguments, Action<string> reporter, out int exitCode)
        {
            exitCode = 0;
            DataReceivedEventHandler handler = null;
            if (reporter != null)
            {
                // The same handler serves both streams, so output and error lines reach the
                // reporter mixed in arrival order. The null Data that marks the end of a stream is
                // not passed on.
                handler = (sender, e) =>
                {
                    if (e.Data != null)
                    {
                        reporter(e.Data);
                    }
                };
            }
            return Run(executablePath, arguments, handler, handler, reporter, ref exitCode);
        }

        public static bool CreateAndRunProcess(string executablePath, string arguments, DataReceivedEventHandler outputHandler,
            DataReceivedEventHandler errorHandler, out int exitCode)
        {
            exitCode = 0;
            return Run(executablePath, arguments, outputHandler, errorHandler, null, ref exitCode);
        }

        /// <summary>
        /// As above; a failure to start is also passed to the reporter.
        /// </summary>
        public static bool CreateAndRunProcess(string executablePath, string arguments, DataReceivedEventHandler outputHandler,
            DataReceivedEventHandler errorHandler, Action<string> reporter, ref int exitCode)
        {
            return Run(executablePath, arguments, outputHandler, errorHandler, reporter, ref exitCode);
        }

        private static bool Run(string executablePath, string arguments, DataReceivedEventHandler outputHandler,
            DataReceivedEventHandler errorHandler, Action<string> reporter, ref int exitCode)
        {
            // With UseShellExecute off, a stream without a handler is not redirected and stays
            // shared with this program's console.
            var startInfo = new ProcessStartInfo(executablePath, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = outputHandler != null,
                RedirectStandardError = errorHandler != null
            };

            try
            {
                using (var process = new Process { StartInfo = startInfo })
                {
                    if (outputHandler != null)
                    {
                        process.OutputDataReceived += outputHandler;
                    }
                    if (errorHandler != null)
                    {
                        process.ErrorDataReceived += errorHandler;
                    }

                    process.Start();

                    // Asynchronous reading may only begin after Start and only on a redirected
                    // stream, hence the same checks as the redirect flags.
                    if (outputHandler != null)
                    {
                        process.BeginOutputReadLine();
                    }
                    if (errorHandler != null)
                    {
                        process.BeginErrorReadLine();
                    }

                    // Blocks with no timeout; the parameterless wait also lets the redirected
                    // output drain before returning.
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                    return exitCode == 0;
                }
            }
            catch (Exception ex)
            {
                // Reached when the program cannot be started, such as a missing executable.
                // exitCode keeps its earlier value, so false with an exit code of 0 means no run
                // took place.
                reporter?.Invoke($"Could not run '{executablePath}': {ex.Message}");
                return false;
            }
        }
    }
}
