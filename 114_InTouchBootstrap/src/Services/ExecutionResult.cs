/*
 * Holds one process-wide exit code that any code can set and later read.
 */
namespace InTouch.Bootstrap.Services;

public static class ExecutionResult
{
    public static int ExitCode { get; private set; }

    public static void SetExitCode(int exitCode)
    { 
        ExitCode = exitCode;
    }
}
