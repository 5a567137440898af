/*
 * Maps each UpdatesWindowsServicesCommand to a list of WindowsServiceData, one per entry of the
 * command's AppPropertiesByAppName. The entry key is the app name, and the service name is
 * resolved from that key and the app's properties. The list then replaces the whole Services
 * collection of the WindowsServicesForMonitor state, so an app absent from the latest command
 * drops out of monitoring.
 */
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.ServiceMonitor.Flow.WindowsServices.Commands;
using InTouch.ServiceMonitor.Flow.WindowsServices.Streams;
using InTouch.ServiceMonitor.Services;

namespace InTouch.ServiceMonitor.Flow.WindowsServices.Nanos;

internal class UpdatesWindowsServicesCommandHandler : HandlerNano<UpdatesWindowsServicesCommand>
{
    private readonly IWindowsServiceManager _windowsServiceManager;

    /// <summary>
    /// ToList runs the projection once, when the command arrives, rather than each time Services is
    /// enumerated.
    /// </summary>
    public override IObservable<Unit> Connect() => Handle
        .Select((UpdatesWindowsServicesCommand command) => command.AppPropertiesByAppName
                                                                  .Select(a =>
                                                                  {
                                                                      // The key is passed as the default name, so an app
                                                                      // without a serviceName property is monitored under
                                                                      // its own name, with separators turned into dots.
                                                                      var serviceName = _windowsServiceManager.GetNameByAppProperties(a.Key, a.Value);
                                                                      return new WindowsServiceData
                                                                      {
                                                                          App = a.Key,
                                                                          ServiceName = serviceName
                                                                      };
                                                                  })
                                                                  .ToList())
        .Update<IReadOnlyCollection<WindowsServiceData>, WindowsServicesForMonitor>(this, (services, stream) => { stream.Services = services; });

    public UpdatesWindowsServicesCommandHandler(IWindowsServiceManager windowsServiceManager)
    {
        _windowsServiceManager = windowsServiceManager;
    }
}
