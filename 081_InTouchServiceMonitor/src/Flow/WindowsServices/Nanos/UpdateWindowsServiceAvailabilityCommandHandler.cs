/*
 * Applies availability commands to the per-app availability stream, changing only entries that
 * already exist.
 */
namespace InTouch.ServiceMonitor.Flow.WindowsServices.Nanos;

using Commands;
using Flow.WindowsServices.Streams;
using global::Flow.Reactive.Services;
using System.Reactive;
using System;

internal class UpdateWindowsServiceAvailabilityCommandHandler: HandlerNano<UpdateWindowsServiceAvailabilityCommand>
{
    public override IObservable<Unit> Connect()
    {
        return Handle.Update<UpdateWindowsServiceAvailabilityCommand, WindowsServicesAvailabilityByAppName>(this, (command, stream) =>
        {
            // An unmatched app name is dropped silently, so UpdateOrInsert cannot add an app the
            // watcher never reported.
            if (!stream.ContainsKey(command.AppName))
            {
                return;
            }

            stream.UpdateOrInsert(command.AppName, command.Availability);
        });
    }
}
