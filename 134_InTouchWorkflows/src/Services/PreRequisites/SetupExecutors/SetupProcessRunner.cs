/*
 * Starts a command with arguments as a child process without the shell, blocks the calling thread
 * until it exits and returns its exit code.
 */
using System.Diagnostics;
using Velnonor.Logging;
using InTouch.Logging;

namespace InTouch.Workflows.Services.PreRequisites.SetupExecutors;

internal class SetupProcessRunner : ISetupProcessRunner
{
    private readonly ILogger _logger;

    public int Run(string command, string args)
    {
        var process = new Process { StartInfo = new ProcessStartInfo { FileName = command, Arguments = args, UseShellExecute = false } };
        _logger.LogService($"Executing process {command} with args {args}", nameof(SetupProcessRunner));

        process.Start();
        // WaitForExit is called without a timeout, so the caller waits as long as the installer
        // runs.
        process.WaitForExit();

        return process.ExitCode;
    }

    public SetupProcessRunner(ILogger logger)
    {
        _logger = logger;
    }
}
