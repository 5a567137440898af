/*
 * Command that carries one SystemStatusViewModel, fixed at construction, for whoever handles it.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.App.ViewModels;

namespace InTouch.App.Flow.Presentation.MainPage.Commands;

public class ShowSystemFlyoutCommand : Command
{
    public SystemStatusViewModel ViewModel { get; }

    public ShowSystemFlyoutCommand(SystemStatusViewModel viewModel)
    {
        ViewModel = viewModel;
    }
}
