/*
 * Groups the settings, system status and shutdown view model factories behind one object, so
 * consumers take a single dependency and reach each factory through its property. It keeps the
 * injected instances as given and creates nothing itself.
 */
using InTouch.App.Services.Factories.Flyouts;
using InTouch.App.Services.Factories.Shell;

namespace InTouch.App.Services.Factories
{
    internal class ViewModelsFactory : IViewModelsFactory
    {
        public ISettingsViewModelFactory SettingsFactory { get; }

        public ISystemStatusViewModelFactory SystemStatusFactory { get; }

        public IShutdownViewModelFactory ShutdownFactory { get; }

        public ViewModelsFactory(
            ISettingsViewModelFactory settingsViewModelFactory,
            ISystemStatusViewModelFactory systemStatusViewModelFactory,
            IShutdownViewModelFactory shutdownViewModelFactory)
        {
            SettingsFactory = settingsViewModelFactory;
            SystemStatusFactory = systemStatusViewModelFactory;
            ShutdownFactory = shutdownViewModelFactory;
        }
    }
}
