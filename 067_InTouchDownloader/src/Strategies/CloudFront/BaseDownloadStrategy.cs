/*
 * Shared strategy logic: a strategy reports whether it serves a host type and builds a CloudFront
 * downloader. Requests pass through the authorization handler, then the retry handler, then any
 * custom handlers, then a pooled HttpClientHandler. One token refresher per strategy is shared by
 * every downloader it builds.
 */
using Velnonor.Logging;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.DTOs.Downloads;
using InTouch.Downloader.Configurations;
using InTouch.Downloader.Handlers;
using InTouch.Logging;

namespace InTouch.Downloader.Strategies.CloudFront;

public abstract class BaseDownloadStrategy : IFileDownloadStrategy
{
    private readonly ILogger _logger;
    protected readonly IProvideDownloaderConfigurations Configurations;
    private readonly ITokenRefresher _tokenRefresher;

    protected abstract DownloadHostType DownloadHostType { get; }

    public bool CanDownload(DownloadHostType downloadHostType)
    {
        return DownloadHostType == downloadHostType;
    }

    public IFileDownloader GetDownloader(DownloadConfiguration configuration)
    {
        // Each call builds a fresh handler chain, because the handler properties create new
        // instances on each access. The client does not dispose that chain, and its infinite
        // timeout leaves time limits to the per-request timeout HttpFileDownloader sets.
        return new AWSCloudFrontFileDownloader(
            client: new HttpClient(AuthorizationHandler(configuration), disposeHandler: false)
                { Timeout = Timeout.InfiniteTimeSpan },
            cloudFrontContainerAddress: configuration.FileBaseUrl,
            configurations: Configurations,
            logger: _logger);
    }

    protected BaseDownloadStrategy(ILogger logger, IProvideDownloaderConfigurations configurations, IDataServicesClient dataServices)
    {
        _logger = logger;
        Configurations = configurations;
        // Blocks on the async call and falls back to an empty string when it returns null.
        _tokenRefresher = new TokenRefresher(() => dataServices.GetDownloadConfiguration().Result?.Token ?? string.Empty);
    }

    /// <summary>
    /// Subclass hook to wrap the innermost handler; by default it is returned unchanged.
    /// </summary>
    protected virtual Func<HttpMessageHandler, HttpMessageHandler> CustomHandlerPipeline =>
        innerHandler => innerHandler;

    private HttpMessageHandler InnerHandler => new HttpClientHandler
        { MaxConnectionsPerServer = Configurations.HttpMaxConnectionsPerServer };

    private HttpMessageHandler RetryHandler =>
        new RetryMessageHandler(_logger, Configurations, CustomHandlerPipeline(InnerHandler), 3);

    private Func<DownloadConfiguration, HttpMessageHandler> AuthorizationHandler =>
        (configuration) => new AuthorizationMessageHandler(_logger, RetryHandler, configuration, _tokenRefresher);
}
