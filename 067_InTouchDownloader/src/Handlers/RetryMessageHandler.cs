using System.Net;
using InTouch.Downloader.Configurations;
using InTouch.Logging;
using Velnonor.Logging;

namespace InTouch.Downloader.Handlers;

/// <summary>
/// Sends a request again, up to the given number of retries, when the connection fails or the
/// server answers with a server error; any other answer is returned as it is. Each attempt is
/// limited to the request's own timeout (or the configured one).
/// </summary>
public class RetryMessageHandler : DelegatingHandler
{
    private readonly ILogger _logger;
    private readonly IProvideDownloaderConfigurations _configurations;
    private readonly int _maxRetries;

    public RetryMessageHandler(ILogger logger, IProvideDownloaderConfigurations configurations,
        HttpMessageHandler innerHandler, int maxRetries) : base(innerHandler)
    {
        _logger = logger;
        _configurations = configurations;
        _maxRetries = maxRetries;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        for (var attempt = 0; ; attempt++)
        {
            using var attemptCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            attemptCancellation.CancelAfter(request.GetTimeout() ?? TimeSpan.FromSeconds(_configurations.DownloadTimeoutInSeconds));

            try
            {
                var response = await base.SendAsync(request, attemptCancellation.Token);
                if ((int)response.StatusCode < (int)HttpStatusCode.InternalServerError || attempt >= _maxRetries)
                {
                    return response;
                }

                _logger.LogServiceWarn($"Download {request.RequestUri} answered {response.StatusCode}, retry {attempt + 1} of {_maxRetries}", GetType().Name);
                response.Dispose();
            }
            catch (HttpRequestException exception) when (attempt < _maxRetries && !cancellationToken.IsCancellationRequested)
            {
                _logger.LogServiceWarn($"Download {request.RequestUri} failed ({exception.Message}), retry {attempt + 1} of {_maxRetries}", GetType().Name);
            }

            await Task.Delay(TimeSpan.FromSeconds(attempt + 1), cancellationToken);
        }
    }
}
