/*
 * A toolbar message with bindable text and visibility and a fixed icon string.
 */
using Reactive.Bindings;

namespace InTouch.App.ViewModels;

public interface IToolBarMessage
{
    ReactiveProperty<string> Message { get; }

    ReactiveProperty<bool> IsVisible { get; }

    string Icon { get; }
}
