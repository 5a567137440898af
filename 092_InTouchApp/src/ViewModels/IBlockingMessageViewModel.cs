/*
 * Bindable title and message text plus a read-only visibility flag for a blocking message.
 */
using Reactive.Bindings;

namespace InTouch.App.ViewModels;

public interface IBlockingMessageViewModel
{
    ReactiveProperty<string> Title { get; }

    ReactiveProperty<string> Message { get; }

    ReadOnlyReactiveProperty<bool> IsVisible { get; }
}
