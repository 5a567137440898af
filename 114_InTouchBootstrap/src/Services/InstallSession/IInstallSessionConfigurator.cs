/*
 * Install session that also lets the caller set the SetupMode.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface IInstallSessionConfigurator : IInstallSession
    {
        void SetMode(SetupMode setupMode);
    }
}
