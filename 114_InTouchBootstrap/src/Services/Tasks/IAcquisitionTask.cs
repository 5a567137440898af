namespace InTouch.Bootstrap.Services.Tasks
{
    /// <summary>
    /// A task that obtains what an activity installs (extracts, composes or validates files).
    /// </summary>
    public interface IAcquisitionTask : ISetupTask
    {
    }
}
