/*
 * On each close-all-flyouts command it reads the current flyout content, discards what was read
 * and resets that content through Update.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using System.Reactive.Linq;
using global::Flow.Reactive.Services;
using Streams;
using Unit = System.Reactive.Unit;

internal class CloseAllFlyoutsCommandHandler : HandlerNano<MainPage.Commands.CloseAllFlyoutsCommand>
{
    public override IObservable<Unit> Connect() => HandleAndQuery<FlyoutContent>().Select(_ => Unit.Default).Update<Unit, FlyoutContent>(
        this,
        (_, activeFlyout) =>
        {
            activeFlyout.Reset();
        });
}
