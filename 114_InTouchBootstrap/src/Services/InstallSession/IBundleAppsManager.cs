/*
 * Install session that also records chosen bundle apps and each app's result with extra
 * parameters.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface IBundleAppsManager : IInstallSession
    {
        void SelectApps(List<string> apps);

        void SetAppResult(string app, TaskResult result, string[] extraParameters);
    }
}
