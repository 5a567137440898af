/*
 * HTTP message handler that authenticates outgoing CDN requests by putting a session token in the
 * request URI query. Each request must carry exactly one client context header holding a GUID,
 * which is read into an async-local value and removed before forwarding. A fresh token is then
 * created for that context. A 401 or 403 response triggers up to two retries, each preceded by a
 * token refresh that a semaphore serializes and that is skipped when another request has already
 * replaced the rejected token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Files.Sdk.Services;
using Microsoft.Extensions.Logging;
using Polly;


namespace Files.Sdk.HttpHandlers
{
    internal class CdnAuthorizationMessageHandler : DelegatingHandler
    {
        private readonly ILogger _logger;
        private readonly IClientCdnCredentials _clientCdnCredentials;
        /// <summary>
        /// Allows one token creation at a time, so _currentToken and _rejectedTokens change only
        /// while it is held.
        /// </summary>
        private readonly SemaphoreSlim _tokenRefreshSemaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);
        internal static string RequestHeaderNameForClientContext = "ClientContext";
        /// <summary>
        /// AsyncLocal keeps the client context separate for each request flow while one handler
        /// instance serves concurrent requests; the token itself is shared by every request through
        /// this instance.
        /// </summary>
        private readonly AsyncLocal<Guid> _requestClientContext = new AsyncLocal<Guid>();
        private readonly HashSet<string> _rejectedTokens;
        private string _currentToken;

        public CdnAuthorizationMessageHandler(ILogger<CdnAuthorizationMessageHandler> logger, IClientCdnCredentials clientCdnCredentials)
        {
            _logger = logger;
            _clientCdnCredentials = clientCdnCredentials;
            _rejectedTokens = new HashSet<string>();
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            GetClientContextFromHeaders(request);
            // A faulted or canceled initial refresh does not throw here; the request goes out with
            // a null token, and a 401 or 403 answer then leads to a new token, because a null
            // expired token takes the unconditional creation path.
            var resetToken = await RefreshCdnEndpointUriAndToken(request, cancellationToken)
                .ContinueWith(response => !response.IsFaulted && !response.IsCanceled ? response.Result : null, cancellationToken);
            var expiredToken = resetToken;

            // Three attempts at most, the first plus two retries; if the last response is still
            // 401 or 403, it is returned as is.
            return await Policy.HandleResult<HttpResponseMessage>(r => r.StatusCode == HttpStatusCode.Unauthorized || r.StatusCode == HttpStatusCode.Forbidden)
                .RetryAsync(2, async (_, _) =>
                {
                    expiredToken = await RefreshCdnEndpointUriAndToken(request, cancellationToken, expiredToken);
                })
                .ExecuteAsync(async () => await IncludeAuthTokenAndForward(request, expiredToken, cancellationToken));
        }

        private void GetClientContextFromHeaders(HttpRequestMessage request)
        {
            if (!request.Headers.TryGetValues(RequestHeaderNameForClientContext, out var userEmailHeader))
            {
                throw new NullReferenceException("Missing Client Context on Request Headers");
            }

            var clientContextHeader = userEmailHeader.ToList();
            if (clientContextHeader.Count != 1)
            {
                throw new ArgumentException("Only one Client Context is expected on Request Headers"); 
            }

            if (!Guid.TryParse(clientContextHeader.Single(), out var clientContext))
            {
                throw new ArgumentException("Invalid value for Client Context, expecting valid GUID");
            }
            
            _requestClientContext.Value = clientContext;
            // The header is removed so the client context is not forwarded to the CDN.
            request.Headers.Remove(RequestHeaderNameForClientContext);
        }

        private async Task<string> RefreshCdnEndpointUriAndToken(HttpRequestMessage request, CancellationToken cancellationToken, string expiredToken = null)
        {
            await _tokenRefreshSemaphore.WaitAsync(cancellationToken);
            try
            {
                if (expiredToken == null)
                {
                    _currentToken = (await _clientCdnCredentials.CreateAsync(_requestClientContext.Value, cancellationToken)).UrlSessionToken;
                    return _currentToken;
                }

                // A token already in the rejected set means a concurrent request refreshed it
                // while this one waited, so the newer _currentToken is reused without another
                // creation call.
                if (_rejectedTokens.Contains(expiredToken))
                {
                    return _currentToken;
                }

                _rejectedTokens.Add(expiredToken);

                _logger.LogDebug($"{request.RequestUri.Segments.Last()} - Currently unauthorized refreshing token");
                
                _currentToken = (await _clientCdnCredentials.CreateAsync(_requestClientContext.Value, cancellationToken)).UrlSessionToken;
                return _currentToken;
            }
            finally
            {
                _tokenRefreshSemaphore.Release();
            }
        }

        private async Task<HttpResponseMessage> IncludeAuthTokenAndForward(
            HttpRequestMessage request,
            string requestToken,
            CancellationToken cancellationToken)
        {
            // Setting Query replaces the whole query string with the token, so each retry
            // overwrites the previous token instead of appending to it.
            var builder = new UriBuilder(request.RequestUri) {Query = requestToken};
            request.RequestUri = builder.Uri;

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
