/*
 * Runs the program executor once with the process arguments and prints its message in green for
 * code 0 or red otherwise. It then stores the code as the exit code and stops the host.
 */
using InTouch.Switcher.Services;

namespace InTouch.Switcher;

internal class SwitcherWorker : BackgroundService
{
    private readonly IHostApplicationLifetime _applicationLifetime;
    private readonly ProgramExecutor _program;

    public SwitcherWorker(IHostApplicationLifetime applicationLifetime, ProgramExecutor program)
    {
        _applicationLifetime = applicationLifetime;
        _program = program;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var (code, message) = await _program.Execute(Environment.GetCommandLineArgs());

        PrintMessage(code == 0, message);

        Environment.ExitCode = code;
        _applicationLifetime.StopApplication();
    }

    /// <summary>
    /// Restores the previous console colour after writing so later output keeps it.
    /// </summary>
    private static void PrintMessage(bool successful, string message)
    {
        var color = Console.ForegroundColor;
        Console.ForegroundColor = successful ? ConsoleColor.Green : ConsoleColor.Red;
        Console.WriteLine(message);
        Console.ForegroundColor = color;
    }
}
