/*
 * Handles ShowFlyoutCommand by writing the command's view model into the FlyoutContent state as
 * the active flyout, replacing whatever was shown before without checking the current content.
 */
using Flow.Reactive.Services;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands
{
    internal class ShowFlyoutCommandHandler : HandlerNano<ShowFlyoutCommand>
    {
        public override IObservable<Unit> Connect()
            => Handle
                .Select(command => command.ViewModel)
                .Update<IFlyoutContent, FlyoutContent>(this, (flyoutViewModel, activeFlyout) =>
                {
                    activeFlyout.Content = flyoutViewModel;
                });
    }
}
