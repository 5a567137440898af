/*
 * Single synchronous check of whether an API responds, returning true or false.
 */
namespace InTouch.ServiceMonitor.Monitor.Service;

public interface IServiceTimeoutClient
{
    bool IsApiResponding();
}
