/*
 * Shows the system status flyout. The command's SystemStatusViewModel becomes the flyout's Status,
 * and Settings is cleared in the same update, so only the status flyout is set afterwards.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using System.Reactive.Linq;
using global::Flow.Reactive.Services;
using Streams;
using Unit = System.Reactive.Unit;

internal class ShowHelpFlyoutCommandHandler : HandlerNano<MainPage.Commands.ShowSystemFlyoutCommand>
{
    public override IObservable<Unit> Connect() => Handle
        .Select(command => command.ViewModel).Update<ViewModels.SystemStatusViewModel, FlyoutContent>(this, (flyoutViewModel, activeFlyout) =>
    {
        activeFlyout.Status = flyoutViewModel;
        activeFlyout.Settings = null;
    });
}
