/*
 * Fetches catalog data from a local service with HTTP GET requests, building each address as
 * {serviceUrl}/api/{version}/catalog/{termination}. Every request starts a stopwatch and passes
 * the response, the address and the logger to extension methods that read the body. Each public
 * method then logs a success or failure message through LogService and returns the result. Null
 * results reach the caller unchanged, with two exceptions: staged applications become an empty
 * list, and a channel lookup maps NotFound to an empty string.
 */
using System.Diagnostics;
using System.Net;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.Client.HttpExtensions;
using InTouch.DTO;
using InTouch.Logging;
using GDPR.Core;
using Velnonor.Logging;

namespace InTouch.Client.Clients.Catalog;

internal class CatalogClient(
    string serviceUrl,
    HttpClient authenticatedClient,
    ILogger logger)
    : ICatalogClient
{
    private readonly string _serviceUrl = serviceUrl;
    private readonly HttpClient _authenticatedClient = authenticatedClient;
    private readonly ILogger _logger = logger;

    /// <summary>
    /// Passes v1 explicitly, which is the same as the default that snapshot, channel and staged
    /// requests rely on.
    /// </summary>
    public Task<LocalCatalogState> GetCatalogLocalState()
        => this.Request<LocalCatalogState>("localState", apiVersion: "v1");

    public async Task<CatalogSnapshot> GetCatalogSnapshot()
    {
        var catalog = await this.Request<CatalogSnapshot>("snapshot");
        var message = catalog == null ? "Could not retrieve catalog on service request" : $"Catalog retrieved with '{catalog.Apps.Count}' applications";
        _logger.LogService(message, nameof(CatalogClient));
        return catalog;
    }

    public async Task<StoreCatalog> GetStoreCatalog()
    {
        // Store and library requests use the v2 API, while every other request here uses v1.
        var catalog = await this.Request<StoreCatalog>("store", "v2");
        var message = catalog == null ? "Could not retrieve store catalog on service request" : $"Store catalog retrieved with '{catalog.Count}' applications";
        _logger.LogService(message, nameof(CatalogClient));
        return catalog;
    }

    public async Task<LibraryCatalog> GetLibraryCatalog()
    {
        var catalog = await this.Request<LibraryCatalog>("library", "v2");
        var message = catalog == null ? "Could not retrieve library catalog on service request" : $"Library catalog retrieved with '{catalog.Count}' applications";
        _logger.LogService(message, nameof(CatalogClient));
        return catalog;
    }

    public async Task<string> GetApplicationChannel(string application)
    {
        var (status, channel) = await this.RequestAndStatusCode($"{application}/channel");
        // The log message treats any status other than OK as a failure, but the return below only
        // special-cases NotFound.
        var message = status != HttpStatusCode.OK ? "Could not retrieve application channel on service request" : $"Application '{application}' is installed on '{channel}'";
        _logger.LogService(message, nameof(CatalogClient));

        // For example, NotFound returns "", OK with null content returns "Stable", and any other
        // status returns the raw content, or "Stable" if it is null.
        return status switch
        {
            HttpStatusCode.NotFound => string.Empty, // Not found is a valid response
            _ => channel ?? "Stable"
        };
    }

    public async Task<IReadOnlyCollection<string>> GetStagedApplications()
    {
        var result = await this.Request<IEnumerable<string>>("staged");
        // Callers never get null here, but the log message still records when the request failed.
        var apps = result?.ToList() ?? new List<string>();
        var message = result == null ? "Could not retrieve staged applications on service request" : $"Were retrieved '{apps.Count}' staged applications";
        _logger.LogService(message, nameof(CatalogClient));
        return apps;
    }

    /// <summary>
    /// The trailing slash lets a termination be appended directly, so version "v2" with "store"
    /// gives {serviceUrl}/api/v2/catalog/store.
    /// </summary>
    private Func<string, string> BaseUrl => (version) => $"{_serviceUrl}/api/{version}/catalog/";
    private Func<string, string, Uri> BuildUrl => (termination, version) => new(BaseUrl(version) + termination);

    private Task<T> Request<T>(string urlTermination, string apiVersion = "v1")
        where T : class
    {
        var uri = BuildUrl(urlTermination, apiVersion);
        // The timer starts before GetAsync and is handed on, so the extension can measure the
        // whole request.
        var timer = Stopwatch.StartNew();
        return _authenticatedClient.GetAsync(uri).ReadFromContent<T>(uri, timer, _logger);
    }

    /// <summary>
    /// Returns the status with the unparsed body, so callers can branch on codes such as NotFound.
    /// </summary>
    private async Task<(HttpStatusCode statusCode, string content)> RequestAndStatusCode(string urlTermination, string apiVersion = "v1")
    {
        var uri = BuildUrl(urlTermination, apiVersion);
        var stopwatch = Stopwatch.StartNew();
        var (status, content) = await _authenticatedClient.GetAsync(uri).ReadStatusCodeAndRawContent(uri, stopwatch, _logger);
        return (status, content);
    }
}
