/*
 * Forwards each build-version command as an UpdateBuildVersionRequest notification wrapping the
 * whole command; no stream state is changed here.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using global::Flow.Reactive.Services;
using Streams;

internal class UpdateBuildVersionHandler : HandlerNano<MainPage.Commands.UpdateBuildVersionCommand>
{
    public override IObservable<Unit> Connect() => Handle
        .Notify<MainPage.Commands.UpdateBuildVersionCommand, UpdateBuildVersionRequest>(this, command => new UpdateBuildVersionRequest(command));
}
