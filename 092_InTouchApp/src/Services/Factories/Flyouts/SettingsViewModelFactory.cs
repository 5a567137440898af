/*
 * Builds one settings view model when the factory is constructed and exposes it through Settings,
 * so every reader of this factory instance shares the same view model. The constructor takes a
 * settings client and a language client from the two client factories and passes them on with the
 * other dependencies.
 */
using Flow.Reactive;
using InTouch.App.Services.Shell.Settings;
using InTouch.App.ViewModels;
using InTouch.Client.Clients;
using InTouch.Configurations.Client.Clients;
using InTouch.Conventions;
using InTouch.ServiceMonitor.Monitor.Service;

namespace InTouch.App.Services.Factories.Flyouts
{
    internal class SettingsViewModelFactory : ISettingsViewModelFactory
    {
        public SettingsViewModel Settings { get; }

        public SettingsViewModelFactory(
            IFlow flow,
            IInTouchClientFactory factory,
            IServiceMonitor serviceMonitor,
            IUserSettings userSettings,
            IInTouchConfigurationsClientFactory clientFactory,
            IApplicationEnvironment applicationEnvironment)
        {
            var settingsClient = factory.GenerateSettingsClient();
            Settings = new SettingsViewModel(
                flow,
                settingsClient,
                serviceMonitor,
                userSettings,
                clientFactory.GenerateLanguageClient(),
                applicationEnvironment);
        }
    }
}
