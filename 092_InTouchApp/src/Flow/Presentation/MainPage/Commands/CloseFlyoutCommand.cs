/*
 * Command message asking for the given flyout view model to be closed; CloseFlyoutCommandHandler
 * consumes it.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Presentation.MainPage.Commands
{
    public class CloseFlyoutCommand : Command
    {
        public CloseFlyoutCommand(IFlyoutContent viewModel)
        {
            ViewModel = viewModel;
        }

        public IFlyoutContent ViewModel { get; }
    }
}
