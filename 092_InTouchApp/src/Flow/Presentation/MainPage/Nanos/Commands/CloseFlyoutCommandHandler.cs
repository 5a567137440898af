/*
 * Responds to CloseFlyoutCommand by pairing each command with the current FlyoutContent state and
 * clearing that state's Content, which removes the active flyout.
 */
using Flow.Reactive.Services;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands
{
    internal class CloseFlyoutCommandHandler : HandlerNano<CloseFlyoutCommand>
    {
        public override IObservable<Unit> Connect()
        {
            // The Where compares with ==, so the state is cleared only while it still holds the
            // view model named by the command; closing a flyout that another has already replaced
            // leaves the newer one showing.
            return HandleAndQuery<FlyoutContent>()
                .Where(payload => payload.Item2.Content == payload.Item1.ViewModel)
                .Select(payload => payload.Item1.ViewModel)
                .Update<IFlyoutContent, FlyoutContent>(this, (_, activeFlyout) =>
                {
                    activeFlyout.Content = null;
                });
        }
    }
}
