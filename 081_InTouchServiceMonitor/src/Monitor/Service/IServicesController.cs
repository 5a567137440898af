/*
 * Queries Windows services: the running state by name and a read-only list of ServiceController
 * entries.
 */
namespace InTouch.ServiceMonitor.Monitor.Service;

using System.Collections.Generic;
using System.ServiceProcess;

public interface IServicesController
{
    bool IsRunning(string serviceName);
    IReadOnlyCollection<ServiceController> GetServices();
}
