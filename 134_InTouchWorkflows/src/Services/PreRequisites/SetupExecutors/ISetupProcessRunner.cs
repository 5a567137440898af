/*
 * Runs a setup command with arguments and returns an integer result.
 */
namespace InTouch.Workflows.Services.PreRequisites.SetupExecutors
{
    public interface ISetupProcessRunner
    {
        int Run(string command, string args);
    }
}
