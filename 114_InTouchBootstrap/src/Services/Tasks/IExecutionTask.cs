namespace InTouch.Bootstrap.Services.Tasks
{
    /// <summary>
    /// A task that applies an activity (installs, configures or stores).
    /// </summary>
    public interface IExecutionTask : ISetupTask
    {
    }
}
