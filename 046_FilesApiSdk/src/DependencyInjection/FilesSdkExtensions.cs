/*
 * Registers the Files API SDK in a dependency-injection container. It sets up a client-credentials
 * token request named "filesToken", six Refit clients that share one RefitSettings and use the
 * credentials' ApiUrl as base address, and a singleton aggregate client. Five clients are tied to
 * the token by that name, while the monitor client is registered without it. The configuration
 * overload binds the credentials and then calls the credentials overload.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using VELNONOR.Chassis.Core.Configuration;
using Files.Api.Sdk.Apis;
using VELNONOR.Chassis.HttpClient.Authentication;
using VELNONOR.Chassis.HttpClient.Authentication.Extensions;
using VELNONOR.Chassis.HttpClient.SDK;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Refit;

namespace Files.Api.Sdk.DependencyInjection
{
    public static class FilesSdkExtensions
    {
        /// <summary>
        /// Adds all SDK clients to the service container.
        /// </summary>
        public static IServiceCollection AddFilesApiSdk(this IServiceCollection services, FilesSdkCredentials sdkCredentials)
        {
            services.AddSingleton<IFilesSdkClient, FilesSdkClient>();

            // Each authenticated client below passes the name "filesToken" as its key, so renaming
            // it here without renaming those calls breaks their link to this request.
            var credentialsTokenRequests = new List<CredentialsTokenRequest>
            {
                new CredentialsTokenRequest("filesToken", sdkCredentials.ClientId, sdkCredentials.ClientSecret, sdkCredentials.Scopes)
            };

            services.AddAccessTokenManagement(sdkCredentials.Authority, credentialsTokenRequests);

            // Multi sends collection query parameters as repeated keys, so ids [1,2] becomes
            // ids=1&ids=2.
            var refitSettings = new RefitSettings()
            {
                CollectionFormat = CollectionFormat.Multi,
            };

            // The Uri is built inside the delegate, so a null or relative ApiUrl throws only when
            // a client is first created, not at registration.
            services.AddRefitClientAuthenticated<IFilesContextApi>("filesToken", refitSettings)
                .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));
            
            services.AddRefitClientAuthenticated<ICdnApi>("filesToken", refitSettings)
                .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));
            
            services.AddRefitClientAuthenticated<ICdnConfigurationApi>("filesToken", refitSettings)
                .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));
            
            services.AddRefitClientAuthenticated<IStorageApi>("filesToken", refitSettings)
                .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));
            
            services.AddRefitClientAuthenticated<IStorageConfigurationApi>("filesToken", refitSettings)
                .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

            // IMonitorApi uses plain AddRefitClient with no token name, and FilesSdkClient does
            // not expose it.
            services.AddRefitClient<IMonitorApi>(refitSettings)
                .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

            return services;
        }

        /// <summary>
        /// Adds all SDK clients to the service container.
        /// </summary>
        public static IServiceCollection AddFilesApiSdk(this IServiceCollection services, IConfiguration config)
        {
            services.AddConfigurationOfT<FilesSdkCredentials>(config);
            var sdkCredentials = config.BindConfig<FilesSdkCredentials>();
            return AddFilesApiSdk(services, sdkCredentials);
        }
    }
}
