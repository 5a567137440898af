// Stand-in for the SimpleExec package: Command.RunAsync starts a program, waits for it to end,
// and throws when it exits with a non-zero code.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace SimpleExec
{
    public static class Command
    {
        public static async Task RunAsync(string name, string args = "", string workingDirectory = "")
        {
            var startInfo = new ProcessStartInfo(name, args) { UseShellExecute = false, WorkingDirectory = workingDirectory };
            using (var process = Process.Start(startInfo) ?? throw new InvalidOperationException($"{name} could not be started."))
            {
                await process.WaitForExitAsync().ConfigureAwait(false);
                if (process.ExitCode != 0)
                {
                    throw new NonZeroExitCodeException(process.ExitCode);
                }
            }
        }
    }

    public class NonZeroExitCodeException : Exception
    {
        public NonZeroExitCodeException(int exitCode) : base($"The command exited with code {exitCode}.")
        {
            ExitCode = exitCode;
        }

        public int ExitCode { get; }
    }
}
