using System;
using System.Collections.Generic;
using Duende.AccessTokenManagement;
using Microsoft.Extensions.DependencyInjection;

namespace VELNONOR.Chassis.HttpClient.Authentication.Extensions
{
    public static class AccessTokenManagementExtensions
    {
        /// <summary>
        /// Registers each request as a named client-credentials client of the authority's token
        /// endpoint (authority + /connect/token); tokens are fetched on first use and cached until
        /// they expire.
        /// </summary>
        public static IServiceCollection AddAccessTokenManagement(this IServiceCollection services, string authority, IEnumerable<CredentialsTokenRequest> requests)
        {
            var tokenEndpoint = new Uri(authority.TrimEnd('/') + "/connect/token");
            var builder = services.AddClientCredentialsTokenManagement();
            foreach (var request in requests)
            {
                builder.AddClient(request.Name, client =>
                {
                    client.TokenEndpoint = tokenEndpoint;
                    client.ClientId = ClientId.Parse(request.ClientId);
                    client.ClientSecret = ClientSecret.Parse(request.ClientSecret);
                    client.Scope = Scope.ParseOrDefault(request.Scopes);
                });
            }
            return services;
        }
    }
}
