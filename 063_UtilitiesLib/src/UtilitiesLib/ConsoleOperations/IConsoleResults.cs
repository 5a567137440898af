/*
 * Captured output, error text and exit code from a console run.
 */
namespace UtilitiesLib.ConsoleOperations
{
    public interface IConsoleResults
    {
        string GetOutput();
        string GetError();
        int ExitCode { get; }
    }
}
