/*
 * Caches client-credentials access tokens per registered name, all taken from one token endpoint.
 * GetTokenAsync first reads the cache without locking. Only on a miss or expiry does it take a
 * semaphore shared by every name, so at most one token request is in flight at a time. The cache
 * is checked again inside that lock, so callers who waited behind a refresh reuse its token.
 * Refusals are not cached, and each later call asks the endpoint again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Duende.IdentityModel.Client;

namespace VELNONOR.Chassis.HttpClient.Authentication
{
    /// <summary>
    /// The client-credentials tokens registered by name, requested from the token endpoint and
    /// cached until a minute before they expire.
    /// </summary>
    public class AccessTokens
    {
        /// <summary>
        /// This is the client name registered with IHttpClientFactory and used again when creating
        /// the client.
        /// </summary>
        internal const string HttpClientName = "VELNONOR.Chassis.AccessTokens";

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly string _tokenEndpoint;
        private readonly IReadOnlyDictionary<string, CredentialsTokenRequest> _requests;
        /// <summary>
        /// The expiry is in UTC and already shortened by the safety margin.
        /// </summary>
        private readonly ConcurrentDictionary<string, (string token, DateTime expires)> _tokens = new();
        /// <summary>
        /// A single permit serialises refreshes across all names.
        /// </summary>
        private readonly SemaphoreSlim _refresh = new(1, 1);

        public AccessTokens(IHttpClientFactory httpClientFactory, string tokenEndpoint, IEnumerable<CredentialsTokenRequest> requests)
        {
            _httpClientFactory = httpClientFactory;
            _tokenEndpoint = tokenEndpoint;
            // ToDictionary throws on duplicate names and uses case-sensitive keys.
            _requests = requests.ToDictionary(r => r.Name);
        }

        /// <summary>
        /// The cached token of that name, or a new one; null when the authority refuses it.
        /// </summary>
        public async Task<string> GetTokenAsync(string name, CancellationToken cancellationToken)
        {
            // This is the lock-free fast path; ConcurrentDictionary allows this read while another
            // thread writes.
            if (_tokens.TryGetValue(name, out var cached) && cached.expires > DateTime.UtcNow)
                return cached.token;

            await _refresh.WaitAsync(cancellationToken);
            try
            {
                // The token is checked again because another caller may have refreshed it while
                // this one waited.
                if (_tokens.TryGetValue(name, out cached) && cached.expires > DateTime.UtcNow)
                    return cached.token;

                // An unregistered name throws KeyNotFoundException; being inside the try, the
                // semaphore is still released.
                var request = _requests[name];
                var response = await _httpClientFactory.CreateClient(HttpClientName).RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
                {
                    Address = _tokenEndpoint,
                    ClientId = request.ClientId,
                    ClientSecret = request.ClientSecret,
                    Scope = request.Scopes
                }, cancellationToken);

                if (response.IsError)
                    return null;

                // For example, an ExpiresIn of 3600 s is cached for 3540 s, so callers stop using
                // a token a minute before the authority does.
                _tokens[name] = (response.AccessToken, DateTime.UtcNow.AddSeconds(response.ExpiresIn - 60));
                return response.AccessToken;
            }
            finally
            {
                // If WaitAsync is cancelled it throws before the try, so Release runs only for a
                // permit actually taken.
                _refresh.Release();
            }
        }
    }
}
