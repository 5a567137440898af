/*
 * Launches an app's executable from its version folder in the local repository. Success means the
 * new process is still running right after start. Any exception while building the path or
 * starting the process is logged and reported as failure instead of propagating.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using Flow.Reactive.Services;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Services.Shell.Notifications;

namespace InTouch.App.Flow.Operations.Nanos.Commands;

internal class RunCommandHandler : AppSideOperationCommandHandler<RunCommand>
{
    private readonly ILogger _logger;

    protected override async Task<(bool, RunCommand)> ExecuteOperation(RunCommand command) {
        try {
            var process = await Task.Run(() => LaunchApp(command));
            // A process that has already exited by this check counts as a failure, so an app that
            // quits at once is reported as not run.
            return (!process.HasExited, command);
        } catch (Exception ex) {
            _logger.Error(ex, $"Unexpected error while launching {command.App}");
            return (false, command);
        }
    }

    private static Process LaunchApp(RunCommand command) {
        var workingDirectory = InTouchEnvironment.AppVersionRepositoryFolder(command.App, command.Version);
        // Exe may carry a relative subfolder. For example, Exe "bin\app.exe" moves the working
        // directory into the version folder's "bin" and leaves "app.exe" as the file name.
        workingDirectory = Path.Combine(workingDirectory, Path.GetDirectoryName(command.Exe) ?? string.Empty);
        var exePath = Path.GetFileName(command.Exe) ?? string.Empty;
        // Doubled backslashes are collapsed before the path is resolved.
        var exeFile = new FileInfo(Path.Combine(workingDirectory, exePath).Replace(@"\\", @"\"));

        var startInfo = new ProcessStartInfo {
            FileName = exeFile.FullName,
            WorkingDirectory = exeFile.Directory?.FullName ?? throw new InvalidOperationException($"how can we not know the path for '{command.App}'"),
            UseShellExecute = true
        };
        // Arguments stay unset when ExeArgs is null, empty or whitespace.
        if (!string.IsNullOrWhiteSpace(command.ExeArgs)) {
            startInfo.Arguments = command.ExeArgs;
        }
        // When non-blank, the combined folder replaces the directory taken from the resolved
        // FileInfo.
        if (!string.IsNullOrWhiteSpace(workingDirectory)) {
            startInfo.WorkingDirectory = workingDirectory;
        }

        return Process.Start(startInfo);
    }

    public RunCommandHandler(ILogger logger, IPromptsManager promptsService) : base(promptsService) {
        _logger = logger;
    }
}
