/*
 * Minimal handle to a started process: wait, exit code, output and kill.
 */
namespace InTouch.Bootstrap.Services.Adapters
{
    public interface IProcess
    {
        void WaitForExit();
        int ExitCode { get; }
        string GetOutputText();
        void Kill();
    }
}
