/*
 * Command message carrying the flyout view model to show; ShowFlyoutCommandHandler writes it into
 * the FlyoutContent state.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Presentation.MainPage.Commands
{
    public class ShowFlyoutCommand : Command
    {
        public ShowFlyoutCommand(IFlyoutContent viewModel)
        {
            ViewModel = viewModel;
        }

        public IFlyoutContent ViewModel { get; }
    }
}
