/*
 * Checks whether the local service's monitor endpoint answers with a success status within one
 * second, blocking the caller until it knows.
 */
using System.Net.Http;
using InTouch.Conventions;

namespace InTouch.ServiceMonitor.Monitor.Service;

internal class ServiceTimeoutClient : IServiceTimeoutClient
{
    private static string ServiceApiMonitorUrl => InTouchService.Host + "/_monitor";

    private static HttpClient TimeoutClient => new() { Timeout = TimeSpan.FromSeconds(1) };

    public bool IsApiResponding()
    {
        using var client = TimeoutClient;
        // Checking IsFaulted and IsCanceled before Result turns a timeout, cancellation or
        // connection failure into false instead of an exception.
        return client.GetAsync(ServiceApiMonitorUrl)
                     .ContinueWith(responseTask => responseTask.IsCompleted
                                                   && !responseTask.IsFaulted
                                                   && !responseTask.IsCanceled
                                                   && responseTask.Result.IsSuccessStatusCode)
                     .Result;
    }
}
