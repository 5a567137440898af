/*
 * Install session whose per-task result dictionary, with extra parameters, can be read or
 * replaced.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface IInstallSessionFinalizer : IInstallSession
    {
        Dictionary<string, (TaskResult Result, string[] ExtraParameters)> TasksResult { get; set; }
    }
}
