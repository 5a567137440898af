/*
 * The settings counterpart of the status flyout handler. It stores the command's SettingsViewModel
 * as the flyout's Settings and clears Status in the same update, so only the settings flyout is
 * set.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using System.Reactive.Linq;
using global::Flow.Reactive.Services;
using Streams;

internal class ShowSettingsFlyoutCommandHandler : HandlerNano<MainPage.Commands.ShowSettingsFlyoutCommand>
{
    public override IObservable<Unit> Connect() => Handle
        .Select(command => command.ViewModel).Update<ViewModels.SettingsViewModel, FlyoutContent>(this, (flyoutViewModel, activeFlyout) =>
    {
        activeFlyout.Settings = flyoutViewModel;
        activeFlyout.Status = null;
    });
}
