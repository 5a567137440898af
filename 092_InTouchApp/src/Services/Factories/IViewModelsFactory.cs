/*
 * Groups the factories for the settings, system status and shutdown view models.
 */
namespace InTouch.App.Services.Factories;

public interface IViewModelsFactory
{
    Flyouts.ISettingsViewModelFactory SettingsFactory { get; }
    Flyouts.ISystemStatusViewModelFactory SystemStatusFactory { get; }
    Shell.IShutdownViewModelFactory ShutdownFactory { get; }
}
