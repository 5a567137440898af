/*
 * Sits in an HttpClient handler chain in front of the inner handler it is given. The token comes
 * from a shared ITokenRefresher, which fetches one on first use and replaces it only on Refresh,
 * so concurrent requests reuse a single token.
 */
using System.Net;
using System.Net.Http.Headers;
using InTouch.DataServicesClient.DTOs.Downloads;
using InTouch.Logging;
using Velnonor.Logging;

namespace InTouch.Downloader.Handlers;

/// <summary>
/// Adds the download token when the download configuration asks for one; a request refused as
/// unauthorized is sent once more with a refreshed token.
/// </summary>
public class AuthorizationMessageHandler : DelegatingHandler
{
    private readonly ILogger _logger;
    private readonly DownloadConfiguration _configuration;
    private readonly ITokenRefresher _tokenRefresher;

    public AuthorizationMessageHandler(ILogger logger, HttpMessageHandler innerHandler,
        DownloadConfiguration configuration, ITokenRefresher tokenRefresher) : base(innerHandler)
    {
        _logger = logger;
        _configuration = configuration;
        _tokenRefresher = tokenRefresher;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (!_configuration.RequiresToken)
        {
            return await base.SendAsync(request, cancellationToken);
        }

        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _tokenRefresher.Token);
        var response = await base.SendAsync(request, cancellationToken);

        // Both 401 and 403 count as a stale token; any other status, server errors included, goes
        // back to the caller as it is.
        if (response.StatusCode is not (HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden))
        {
            return response;
        }

        _logger.LogServiceWarn($"Download {request.RequestUri} refused ({response.StatusCode}); refreshing the token", GetType().Name);
        // The refused response is disposed before the resend so its content and connection are
        // released; the caller only sees the second response, even if that one is refused too.
        response.Dispose();
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _tokenRefresher.Refresh());
        return await base.SendAsync(request, cancellationToken);
    }
}
