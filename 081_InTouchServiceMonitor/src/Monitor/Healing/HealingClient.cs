/*
 * Client for the system-healing endpoints under the given service URL. IsRunning sends a GET to
 * the running sub-path and reads a boolean from the response. RegisterSystemHealingIntent first
 * asks IsRunning, then POSTs an empty body only if healing is not already running. RequestMonitor
 * gets true before the POST and false once the POST task ends.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.DataServicesClient.Client.HttpExtensions;

namespace InTouch.ServiceMonitor.Monitor.Healing;

public class HealingClient : IHealingClient, IDisposable
{
    private StringContent EmptyContent { get; } = new(string.Empty);
    private Subject<bool> RequestMonitor { get; } = new();

    private readonly string _serviceUrl;
    private readonly HttpClient _authenticatedClient;
    private readonly ILogger _logger;
    private string SystemHealUrl => _serviceUrl + "/api/v1/healing/system";
    private Uri SystemHealRunningUrl => new(SystemHealUrl + "/running");

    public HealingClient(string serviceUrl, HttpClient authenticatedClient, ILogger logger)
    {
        _serviceUrl = serviceUrl;
        _authenticatedClient = authenticatedClient;
        _logger = logger;
    }

    public async Task RegisterSystemHealingIntent()
    {
        if (await IsRunning())
        {
            return;
        }

        RequestMonitor.OnNext(true);

        // ContinueWith runs whether the POST succeeded, failed or was cancelled, and awaiting the
        // continuation does not rethrow the POST's own exception.
        await _authenticatedClient.PostAsync(SystemHealUrl, EmptyContent)
                                  .ContinueWith(_ => RequestMonitor.OnNext(false));
    }

    public Task<bool> IsRunning()
    {
        var stopWatch = Stopwatch.StartNew();
        return _authenticatedClient.GetAsync(SystemHealRunningUrl)
                                   .ReadPrimitiveFromContent<bool>(SystemHealRunningUrl, stopWatch, _logger);
    }

    public void Dispose()
    {
        _authenticatedClient?.Dispose();
        RequestMonitor?.Dispose();
    }
}
