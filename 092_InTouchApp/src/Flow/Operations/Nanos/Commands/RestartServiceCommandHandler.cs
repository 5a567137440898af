/*
 * Starts the Windows service that belongs to an app, on the app side. It looks up the service name
 * from the app and its properties, starts the service on a thread-pool thread, and sends a command
 * recording whether the service is now available. The success flag and the command go back to the
 * base handler.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Flow.Reactive.Services;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Services.Shell.Notifications;
using InTouch.ServiceMonitor.Flow.WindowsServices.Commands;
using InTouch.ServiceMonitor.Services;

namespace InTouch.App.Flow.Operations.Nanos.Commands;

internal class RestartServiceCommandHandler : AppSideOperationCommandHandler<RestartServiceCommand>
{
    private readonly IWindowsServiceManager _windowsServiceManager;

    public RestartServiceCommandHandler(
        IWindowsServiceManager windowsServiceManager,
        IPromptsManager promptsService)
        : base(promptsService)
    {
        _windowsServiceManager = windowsServiceManager;
    }

    protected override async Task<(bool, RestartServiceCommand)> ExecuteOperation(RestartServiceCommand command) {
        var serviceName = _windowsServiceManager.GetNameByAppProperties(command.App, command.Properties);
        // Task.Run keeps the blocking start call off the caller's thread, which may be the UI.
        var isSuccessful = await Task.Run(() => _windowsServiceManager.StartByServiceName(serviceName));
        // This is awaited before returning and runs for both outcomes, so a failed start also
        // marks the service as unavailable (isSuccessful false).
        await Observable.Return(Unit.Default)
            .SendCommand(this, _ => new UpdateWindowsServiceAvailabilityCommand(command.App, isSuccessful));

        return (isSuccessful, command);
    }
}
