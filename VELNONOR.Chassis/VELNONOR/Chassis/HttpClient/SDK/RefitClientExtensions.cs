using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Refit;
using VELNONOR.Chassis.HttpClient.Authentication;

namespace VELNONOR.Chassis.HttpClient.SDK
{
    public static class RefitClientExtensions
    {
        /// <summary>
        /// A Refit client whose requests carry the bearer token registered under tokenName by
        /// AddAccessTokenManagement.
        /// </summary>
        public static IHttpClientBuilder AddRefitClientAuthenticated<T>(this IServiceCollection services, string tokenName, RefitSettings refitSettings = null) where T : class
        {
            return services.AddRefitClient<T>(refitSettings)
                .AddHttpMessageHandler(sp => new BearerTokenHandler(sp.GetRequiredService<AccessTokens>(), tokenName));
        }

        /// <summary>
        /// Sets the Authorization header to the named token; without a token the request goes out
        /// as it is and the API answers for itself.
        /// </summary>
        private class BearerTokenHandler : DelegatingHandler
        {
            private readonly AccessTokens _accessTokens;
            private readonly string _tokenName;

            public BearerTokenHandler(AccessTokens accessTokens, string tokenName)
            {
                _accessTokens = accessTokens;
                _tokenName = tokenName;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var token = await _accessTokens.GetTokenAsync(_tokenName, cancellationToken);
                if (token != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return await base.SendAsync(request, cancellationToken);
            }
        }
    }
}
