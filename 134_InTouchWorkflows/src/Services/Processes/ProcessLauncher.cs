using System.Diagnostics;

namespace InTouch.Workflows.Services.Processes
{
    /// <summary>
    /// Runs a program to its end and hands back its exit code and what it wrote.
    /// </summary>
    public class ProcessLauncher : IProcessLauncher
    {
        public (int exitCode, string output, string exeName) NewProcess(string path, string arguments, string workingDirectory = null)
        {
            var startInfo = new ProcessStartInfo(path, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = workingDirectory ?? string.Empty
            };

            using var process = Process.Start(startInfo)!;
            var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output, Path.GetFileName(path));
        }

        public (int exitCode, string output) NewProcessUsingShell(string path, string arguments, string workingDirectory)
        {
            var startInfo = new ProcessStartInfo(path, arguments ?? string.Empty)
            {
                UseShellExecute = true,
                CreateNoWindow = true,
                WorkingDirectory = workingDirectory ?? string.Empty
            };

            using var process = Process.Start(startInfo)!;
            process.WaitForExit();
            // A shell-started process cannot redirect its output.
            return (process.ExitCode, string.Empty);
        }
    }
}
