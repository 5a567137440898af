/*
 * Answers from the full list of installed services. IsRunning needs an exact, case-sensitive name
 * match and counts only Running, not StartPending.
 */
using System.ServiceProcess;

namespace InTouch.ServiceMonitor.Monitor.Service;

public class ServicesController : IServicesController
{
    public bool IsRunning(string serviceName)
    {
        return GetServices().Any(service => service.ServiceName == serviceName && service.Status == ServiceControllerStatus.Running);
    }

    public IReadOnlyCollection<ServiceController> GetServices()
    {
        return ServiceController.GetServices();
    }
}
