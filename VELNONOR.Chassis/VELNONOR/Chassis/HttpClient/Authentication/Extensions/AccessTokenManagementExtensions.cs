using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace VELNONOR.Chassis.HttpClient.Authentication.Extensions
{
    public static class AccessTokenManagementExtensions
    {
        /// <summary>
        /// Registers each request as a named client-credentials token of the authority's token
        /// endpoint (authority + /connect/token); a token is fetched on first use and kept until it
        /// is about to expire.
        /// </summary>
        public static IServiceCollection AddAccessTokenManagement(this IServiceCollection services, string authority, IEnumerable<CredentialsTokenRequest> requests)
        {
            var tokenEndpoint = authority.TrimEnd('/') + "/connect/token";
            services.AddHttpClient(AccessTokens.HttpClientName);
            services.AddSingleton(sp => new AccessTokens(sp.GetRequiredService<System.Net.Http.IHttpClientFactory>(), tokenEndpoint, requests));
            return services;
        }
    }
}
