/*
 * Starts a process either directly or through the shell. Both return the exit code and output, and
 * a direct launch also returns the executable name.
 */
namespace InTouch.Workflows.Services.Processes
{
    public interface IProcessLauncher
    {
        (int exitCode, string output, string exeName) NewProcess(string path, string arguments, string workingDirectory = null);

        (int exitCode, string output) NewProcessUsingShell(string path, string arguments, string workingDirectory);
    }
}
