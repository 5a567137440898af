using System.Diagnostics;
using Velnonor.Logging;

namespace InTouch.ServiceMonitor.Services;

/// <summary>
/// Runs external processes elevated; failures are reported as exit code -1 and not thrown.
/// </summary>
internal class ProcessManager : IProcessManager
{
    private readonly ILogger _logger;

    public ProcessManager(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Executes a process with administrative privileges and waits for its completion.
    /// </summary>
    /// <param name="path">The path to the executable file.</param>
    /// <param name="arguments">The command-line arguments to pass to the executable.</param>
    /// <param name="workingDirectory">The working directory for the process (optional).</param>
    /// <returns>The exit code of the process, or -1 if an exception occurs.</returns>
    public int ExecuteInAdminModeAndWaitForExit(string path, string arguments, string workingDirectory)
    {
        try
        {
            // The "runas" verb needs UseShellExecute set to true, which can raise an elevation
            // prompt and block until it is answered.
            var startInfo = new ProcessStartInfo
            {
                FileName = path,
                Arguments = arguments,
                UseShellExecute = true,
                Verb = "runas"
            };
            // A null or blank working directory leaves the process default in place.
            if (!string.IsNullOrWhiteSpace(workingDirectory))
            {
                startInfo.WorkingDirectory = workingDirectory;
            }

            _logger.Debug($"Starting process '{path} {arguments}'");

            using var process = Process.Start(startInfo);

            // Process.Start can return null under shell execute; throwing here sends that case to
            // the catch block, so it also returns -1.
            if (process == null)
            {
                throw new InvalidOperationException();
            }

            // Blocks the calling thread with no timeout until the process exits.
            process.WaitForExit();

            _logger.Debug($"Finished process '{path} {arguments}' with exit code {process.ExitCode}");

            return process.ExitCode;
        }
        catch (Exception exception)
        {
            // Any exception, including a declined elevation prompt, maps to -1, which callers
            // cannot tell apart from a real exit code of -1.
            _logger.Debug($"Failed process unexpectedly '{path} {arguments}' with exception {exception}");
            return -1;
        }
    }
}
