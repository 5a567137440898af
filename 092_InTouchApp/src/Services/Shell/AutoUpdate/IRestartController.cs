/*
 * A shell service that exposes a read-only Closing flag plus bindable title and message text.
 */
using Reactive.Bindings;

namespace InTouch.App.Services.Shell.AutoUpdate;

public interface IRestartController : IShellService
{
    ReadOnlyReactiveProperty<bool> Closing { get; }

    ReactiveProperty<string> Title { get; }

    ReactiveProperty<string> Message { get; }
}
