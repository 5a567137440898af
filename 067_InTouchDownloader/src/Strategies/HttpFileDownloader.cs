/*
 * Base for downloaders that read a whole file into memory with an HTTP GET on one HttpClient;
 * subclasses only decide how a remote name maps to a URI. Any status but 200 OK is logged and
 * raised as a download exception. Cancellations are logged as warnings and other unexpected errors
 * as errors, each rethrown unchanged.
 */
using System.Net;
using Velnonor.Logging;
using InTouch.Downloader.Configurations;
using InTouch.Logging;

namespace InTouch.Downloader.Strategies;

public abstract class HttpFileDownloader : IFileDownloader
{
    private readonly HttpClient _httpClient;
    private readonly IProvideDownloaderConfigurations _configurations;
    private readonly ILogger _logger;
    private bool _isDisposed;

    public async Task<byte[]> Download(string from, CancellationToken cancellationToken)
    {
        var request = ConfigureDownload(from);

        try
        {
            using var response = await _httpClient.SendAsync(request, cancellationToken);

            // Only 200 counts as success, so a 204 or 206 also fails; the exception is thrown
            // inside the try so the catch filters below decide its logging.
            return response.StatusCode == HttpStatusCode.OK
                ? await ReadResponseContentStream(response)
                : throw LogErrorAndBuildException(response);
        }
        catch (TaskCanceledException)
        {
            // Handled first so a cancellation is logged as a warning rather than as an error.
            _logger.LogServiceWarn($"Download {from} was canceled", GetType().Name);

            throw;
        }
        catch (Exception exception) when (exception is not DownloadFailedException and not DownloadFailedDueToCdnConnectivityException)
        {
            // The two download exceptions are filtered out because LogErrorAndBuildException has
            // already logged them.
            _logger.LogServiceError($"Unexpected error while downloading {from}", GetType().Name, exception);

            throw;
        }
    }

    protected abstract Uri CreateUriToFile(string remoteFileName);

    protected HttpFileDownloader(HttpClient client,
        IProvideDownloaderConfigurations configurations,
        ILogger logger)
    {
        _httpClient = client;
        _configurations = configurations;
        _logger = logger;
    }

    private HttpRequestMessage ConfigureDownload(string from)
    {
        var fullUri = CreateUriToFile(from);

        var request = new HttpRequestMessage(HttpMethod.Get, fullUri).SetTimeout(TimeSpan.FromSeconds(_configurations.DownloadTimeoutInSeconds));

        return request;
    }

    private static async Task<byte[]> ReadResponseContentStream(HttpResponseMessage response) => await
        response.Content.ReadAsByteArrayAsync();

    private Exception LogErrorAndBuildException(HttpResponseMessage response)
    {
        var reason = $"Download {response.RequestMessage!.RequestUri} failed with status {response.StatusCode} and reason {response.ReasonPhrase}";

        // A 500 becomes the CDN connectivity exception; any other failing status, such as 404,
        // becomes a plain DownloadFailedException.
        Exception exception = response.StatusCode == HttpStatusCode.InternalServerError
            ? new DownloadFailedDueToCdnConnectivityException(reason)
            : new DownloadFailedException(reason);

        _logger.LogServiceError(reason, GetType().Name);

        return exception;
    }

    public void Dispose()
    {
        // Repeated calls do nothing; only the first disposes the client.
        if (_isDisposed)
            return;

        _isDisposed = true;

        _httpClient?.Dispose();
    }
}

public class DownloadFailedException : Exception
{
    public DownloadFailedException(string message) : base(message) { }
}

internal class DownloadFailedDueToCdnConnectivityException : Exception
{
    public DownloadFailedDueToCdnConnectivityException(string message) : base(message) { }
}
