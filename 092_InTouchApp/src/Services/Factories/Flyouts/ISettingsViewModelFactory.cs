/*
 * Exposes the SettingsViewModel instance through a single read-only property.
 */
using InTouch.App.ViewModels;

namespace InTouch.App.Services.Factories.Flyouts;

public interface ISettingsViewModelFactory
{
    SettingsViewModel Settings { get; }
}
