namespace InTouch.Conventions;

/// <summary>
/// Where setups run on a build agent: the agent's work folder, empty on any other machine.
/// </summary>
public static class SetupsEnvironment
{
    public static string AzureWorkerPath => Environment.GetEnvironmentVariable("AGENT_WORKFOLDER") ?? string.Empty;
}
