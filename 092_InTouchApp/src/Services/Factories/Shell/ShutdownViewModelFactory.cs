/*
 * Builds one ShutdownViewModel at construction from the injected restart controller and returns
 * that same instance on every read of Shutdown.
 */
using InTouch.App.Services.Shell.AutoUpdate;
using InTouch.App.ViewModels;

namespace InTouch.App.Services.Factories.Shell
{
    internal class ShutdownViewModelFactory : IShutdownViewModelFactory
    {
        public ShutdownViewModel Shutdown { get; }

        public ShutdownViewModelFactory(IRestartController restartController)
        {
            Shutdown = new ShutdownViewModel(restartController);
        }
    }
}
