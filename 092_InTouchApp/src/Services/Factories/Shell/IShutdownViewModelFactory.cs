/*
 * Supplies the ShutdownViewModel instance through a single property.
 */
using InTouch.App.ViewModels;

namespace InTouch.App.Services.Factories.Shell;

public interface IShutdownViewModelFactory
{
    ShutdownViewModel Shutdown { get; }
}
