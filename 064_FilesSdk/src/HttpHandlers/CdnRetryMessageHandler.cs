/*
 * HTTP message handler that retries failed CDN requests with growing delays. Each attempt runs
 * under its own timeout linked to the caller's token. Responses with a retryable status are
 * disposed and turned into HttpServerErrorException, and timeouts into TimeoutException, so the
 * retry policy can act on them. Cancellation by the caller stops retrying, while other
 * cancellations and request failures are retried up to the configured count. The timeout and the
 * retry count are read from configuration bound at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Files.Sdk.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Polly;


namespace Files.Sdk.HttpHandlers
{
    public class CdnRetryMessageHandler : DelegatingHandler
    {
        private readonly ILogger _logger;
        private readonly LocalCdnClientConfigurations _clientConfigurations;
        /// <summary>
        /// Base of the backoff: the wait before retry n is 1.5 to the power n seconds, so 1.5s,
        /// then 2.25s, then 3.375s.
        /// </summary>
        private const double BaseRetryTimeout = 1.5;
        private TimeSpan DefaultTimeout => TimeSpan.FromSeconds(_clientConfigurations.TimeOutInSeconds);
        private int MaxRetries => _clientConfigurations.MaxErrorRetry;

        /// <summary>
        /// NotFound is treated like a transient server error here, so a missing resource is retried
        /// before the request fails.
        /// </summary>
        private readonly IReadOnlyCollection<HttpStatusCode> _admissibleRetryCodes = new[]
        {
            HttpStatusCode.ServiceUnavailable,
            HttpStatusCode.GatewayTimeout,
            HttpStatusCode.NotFound,
            HttpStatusCode.BadGateway
        };

        public CdnRetryMessageHandler(ILogger<CdnRetryMessageHandler> logger, IConfiguration config)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _clientConfigurations = new LocalCdnClientConfigurations();
            // TimeOutInSeconds and MaxErrorRetry are bound from the configuration passed in, at
            // its top level.
            config.Bind(_clientConfigurations);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The policy makes at most MaxRetries + 1 attempts; once they are spent, the last
            // exception propagates, so callers get HttpServerErrorException or TimeoutException
            // rather than a response. Exceptions raised after the caller's token is canceled pass
            // straight through.
            return await Policy
                .Handle<HttpServerErrorException>()
                .Or<TimeoutException>()
                .Or<OperationCanceledException>(_ => !cancellationToken.IsCancellationRequested)
                .Or<TaskCanceledException>(_ => !cancellationToken.IsCancellationRequested)
                .Or<HttpRequestException>(_ => !cancellationToken.IsCancellationRequested)
                .WaitAndRetryAsync(MaxRetries, WaitTillRetry).ExecuteAsync(async () => await ForwardRequestAndAssessRetry(request, cancellationToken));
        }

        private TimeSpan WaitTillRetry(int retryCount)
        {
            var delayInSeconds = Math.Pow(BaseRetryTimeout, retryCount);
            _logger.LogDebug($"[HANDLERS | Retry] Waiting {delayInSeconds}s to next request. Attempt {retryCount}/{MaxRetries}");

            return TimeSpan.FromSeconds(delayInSeconds);
        }

        private async Task<HttpResponseMessage> ForwardRequestAndAssessRetry(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;
            // The linked source is disposed after each attempt, so every retry gets a fresh
            // timeout.
            using (var timeoutToken = GetCancellationTokenSource(cancellationToken))
            {
                response = await TryForwardRequest(request, cancellationToken, timeoutToken);
            }

            AssessRetry(request, response);

            return response;
        }

        private async Task<HttpResponseMessage> TryForwardRequest(HttpRequestMessage request, CancellationToken cancellationToken, CancellationTokenSource timeoutToken)
        {
            HttpResponseMessage response;
            try
            {
                response = await base.SendAsync(request, timeoutToken?.Token ?? cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException timeoutException) when (!cancellationToken.IsCancellationRequested)
            {
                // Only a cancellation whose own token is not canceled is wrapped as
                // TimeoutException; otherwise the original exception is rethrown, and the policy
                // still retries it while the caller's token is live.
                if (timeoutException.CancellationToken.IsCancellationRequested)
                {
                    throw;
                }

                var message = $"[HANDLERS | Retry] {request.RequestUri.Segments.Last()} Request timed out";
                _logger.LogError(timeoutException, message);
                throw new TimeoutException(message, timeoutException);
            }

            return response;
        }

        private CancellationTokenSource GetCancellationTokenSource(CancellationToken cancellationToken)
        {
            var timeoutToken = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            timeoutToken.CancelAfter(DefaultTimeout);

            return timeoutToken;
        }

        private void AssessRetry(HttpRequestMessage request, HttpResponseMessage response)
        {
            if (!ShouldRetryFor(response.StatusCode))
            {
                return;
            }

            var message = $"[HANDLERS | Retry] {request.RequestUri.Segments.Last()}  Request invalid status code {response.StatusCode}";
            _logger.LogDebug(message);
            var statusCode = response.StatusCode;
            // The response is disposed before throwing because the caller never receives it; only
            // its status code survives, in the exception.
            response.Dispose();
            throw new HttpServerErrorException(statusCode, message);
        }
        
        private bool ShouldRetryFor(HttpStatusCode statusCode) => _admissibleRetryCodes.Any(code => code == statusCode);
    }

    /// <summary>
    /// Code is written in GetObjectData and read back in the serialization constructor, so it
    /// survives serialization.
    /// </summary>
    [Serializable]
    internal class HttpServerErrorException : Exception
    {
        public HttpStatusCode Code { get; }

        public HttpServerErrorException(HttpStatusCode code, string s) : base(s)
        {
            Code = code;
        }

        protected HttpServerErrorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) 
        {
            Code = (HttpStatusCode)info.GetValue(nameof(Code), typeof(HttpStatusCode));
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue(nameof(Code), Code);
            base.GetObjectData(info, context);
        }
    }
}
