/*
 * Starts an external executable with no window and redirected output, logs its start and end, and
 * hands back its standard output, standard error and exit code as an IConsoleResults. Run starts
 * both stream reads inside a lock that the Exited handler also takes, so the handler never sees
 * the read tasks unset; the handler waits for both reads and then completes the task. One process
 * at a time is tracked in m_Process, which IsProcessRunning, BringProcessToFront and Close all
 * consult.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using UtilitiesLib.Logs;

namespace UtilitiesLib.ConsoleOperations
{
    /// <summary>
    /// Interface to start and manage process
    /// </summary>
    public class ConsoleCommand : IConsoleCommand
    {
        const string s_SourceName = "ConsoleCommand";
        private Process m_Process;

        /// <summary>
        /// Prepares then runs the command, using Process.Exited
        /// to collect the results once the command
        /// has finished executing.
        /// </summary>
        /// <returns>The return code of the task gives the results</returns>
        public Task<IConsoleResults> Run(string executable, params string[] arguments)
        {
            // While the previously started process is still running, Run returns null rather than
            // a Task, so callers must check for null.
            if (IsProcessRunning()) return null;

            var result = new TaskCompletionSource<IConsoleResults>();
            try
            {
                // Arguments are joined with single spaces and not quoted, so an argument
                // containing a space reaches the process as two.
                var startInfo = new ProcessStartInfo(executable, string.Join(" ", arguments))
                {
                    UseShellExecute = false,
                    ErrorDialog = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = StandardOutputEncoding
                };

                //Add the environment variables as requested
                if (EnvVars != null)
                {
                    // Clearing first means the child gets only the entries in EnvVars instead of
                    // this process's environment; keys and values must be strings or the casts
                    // throw.
                    startInfo.EnvironmentVariables.Clear();
                    foreach (System.Collections.DictionaryEntry envVar in EnvVars)
                    {
                        startInfo.EnvironmentVariables.Add((string)envVar.Key, (string)envVar.Value);
                    }
                }

                m_Process = new Process
                {
                    StartInfo = startInfo,
                    EnableRaisingEvents = true
                };

                // Both redirected streams are read while the process runs, and the results are
                // collected once it has exited.
                var gate = new object();
                Task<string> outTask = null;
                Task<string> errTask = null;
                m_Process.Exited += (sender, e) =>
                {
                    // The empty lock blocks until the lock around Start is released, that is,
                    // until outTask and errTask have been assigned.
                    lock (gate) { }
                    Logger.Log("...Ending process", s_SourceName, ApplicationLogType.Information);
                    Logger.Log($"-- Exit time    : {m_Process.ExitTime}", s_SourceName,
                        ApplicationLogType.Information);
                    Logger.Log($"-- Elapsed time : {(m_Process.ExitTime - m_Process.StartTime)}", s_SourceName,
                        ApplicationLogType.Information);
                    Logger.Log($"-- Exit code    : {m_Process.ExitCode}", s_SourceName,
                        ApplicationLogType.Information);

                    // Result blocks until each stream reaches its end, so the output is complete
                    // when SetResult runs.
                    var resultOut = outTask.Result;
                    var resultErr = errTask.Result;

                    result.SetResult(new ConsoleResults(resultOut, resultErr, m_Process.ExitCode));
                };

                lock (gate)
                {
                    m_Process.Start();
                    outTask = m_Process.StandardOutput.ReadToEndAsync();
                    errTask = m_Process.StandardError.ReadToEndAsync();
                }
                Logger.Log("Starting Process...", s_SourceName, ApplicationLogType.Information);
                Logger.Log("-- Executable     : " + startInfo.FileName, s_SourceName, ApplicationLogType.Information);
                Logger.Log("-- Argument       : " + startInfo.Arguments, s_SourceName, ApplicationLogType.Information);
                Logger.Log($"-- Start time     : {m_Process.StartTime}", s_SourceName, ApplicationLogType.Information);
                // Run blocks the calling thread here until the process exits, even though it
                // returns a Task.
                m_Process.WaitForExit();
            }
            catch (Exception ex)
            {
                ExceptionLogger.ReportAndLogException(ex, true);
                // Failures are logged and carried on the returned task instead of being thrown
                // from Run.
                result.SetException(ex);
            }

            return result.Task;

        }

        /// <summary>
        /// Brings the current process to view
        /// </summary>
        public void BringProcessToFront()
        {
            if (IsProcessRunning())
                WindowHelper.BringProcessToFront(m_Process);
        }

        public bool IsProcessRunning()
        {
            try
            {
                // HasExited throws InvalidOperationException when no process is associated, which
                // is reported as not running.
                return m_Process != null && !m_Process.HasExited;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public void Close()
        {
            // Only asks the main window to close; a process without a window, or one that ignores
            // the request, keeps running.
            if (IsProcessRunning()) m_Process.CloseMainWindow();
        }

        /// <summary>
        /// The encoding of the standard out. This must match what the command is using
        /// </summary>
        public Encoding StandardOutputEncoding { get; set; } = Encoding.UTF8;

        public System.Collections.IDictionary EnvVars { get; set; }

        /// <summary>
        /// Immutable snapshot of one run's output text, error text and exit code.
        /// </summary>
        private class ConsoleResults : IConsoleResults
        {
            private readonly string m_StdOutput;
            private readonly string m_StdErr;

            public ConsoleResults(string stdOutput, string stdErr, int exitCode)
            {
                m_StdOutput = stdOutput;
                m_StdErr = stdErr;
                ExitCode = exitCode;
            }

            public int ExitCode { get; }

            public string GetError()
            {
                return m_StdErr;
            }

            public string GetOutput()
            {
                return m_StdOutput;
            }
        }


    }
}
