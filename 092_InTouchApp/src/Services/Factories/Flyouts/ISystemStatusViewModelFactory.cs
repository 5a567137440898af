/*
 * Exposes the SystemStatusViewModel instance through a single read-only property.
 */
using InTouch.App.ViewModels;

namespace InTouch.App.Services.Factories.Flyouts;

public interface ISystemStatusViewModelFactory
{
    SystemStatusViewModel SystemStatus { get; }
}
