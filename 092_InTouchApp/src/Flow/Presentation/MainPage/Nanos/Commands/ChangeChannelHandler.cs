/*
 * Turns each channel-change command into a ChannelRequest notification wrapping the whole command;
 * no stream state is updated here.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.Reactive;
using ViewModels;
using global::Flow.Reactive.Services;
using Streams;

internal class ChangeChannelHandler : HandlerNano<MainPage.Commands.ChangeChannelCommand>
{
    public override IObservable<Unit> Connect() => Handle
        .Notify<MainPage.Commands.ChangeChannelCommand, ChannelRequest>(this, command => new ChannelRequest(command));
}
