using Duende.AccessTokenManagement;
using Microsoft.Extensions.DependencyInjection;
using Refit;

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
                .AddClientCredentialsTokenHandler(ClientCredentialsClientName.Parse(tokenName));
        }
    }
}
