/*
 * Registers the SDK with a dependency injection container. The credentials overload defines a
 * token request named "dataServicesToken" and registers Refit clients that authenticate under that
 * name. It points every client at the same ApiUrl. The configuration overload first binds the
 * DataServicesSdkCredentials section and then delegates to the credentials overload. The aggregate
 * client is a singleton that receives each Refit client.
 */
using System;
using System.Collections.Generic;
using VELNONOR.Chassis.HttpClient.Authentication;
using VELNONOR.Chassis.HttpClient.Authentication.Extensions;
using VELNONOR.Chassis.HttpClient.SDK;
using InTouch.DataServicesV2.Api.Sdk.Apis;
using InTouch.DataServicesV2.Api.Sdk.Configurations;
using InTouch.DataServicesV2.Api.Sdk.Configurations.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Registration;

public static class DataServicesSdkExtensions
{
    public static IServiceCollection AddDataServicesApiSdk(this IServiceCollection services,
        DataServicesSdkCredentials sdkCredentials)
    {
        // As a singleton, the aggregate keeps the API client instances it first receives for the
        // container's lifetime.
        services.AddSingleton<IDataServicesSdkClient, DataServicesSdkClient>();

        // This name must match the string passed to each AddRefitClientAuthenticated call below,
        // because that string is how those clients select this token request.
        var credentialsTokenRequests = new List<CredentialsTokenRequest>
        {
            new CredentialsTokenRequest(
                "dataServicesToken",
                sdkCredentials.ClientId,
                sdkCredentials.ClientSecret,
                sdkCredentials.Scopes)
        };

        services.AddAccessTokenManagement(sdkCredentials.Authority, credentialsTokenRequests);

        // Multi format sends a collection query parameter as repeated keys, so ids [1,2] become
        // ?ids=1&ids=2 rather than one joined value.
        var settings = new RefitSettings { CollectionFormat = CollectionFormat.Multi };

        // new Uri throws if ApiUrl is null or not absolute. The lambda runs when the HttpClient is
        // created, so a bad URL fails at first use rather than here.
        services.AddRefitClientAuthenticated<IBuildApi>("dataServicesToken", refitSettings: settings)
            .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

        services.AddRefitClientAuthenticated<IAuthorizationApi>("dataServicesToken", refitSettings: settings)
            .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

        services.AddRefitClientAuthenticated<ICatalogApi>("dataServicesToken", refitSettings: settings)
            .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

        services.AddRefitClientAuthenticated<IPromotionsApi>("dataServicesToken", refitSettings: settings)
            .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

        services.AddRefitClientAuthenticated<IPreRequisitesApi>("dataServicesToken", refitSettings: settings)
            .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

        services.AddRefitClientAuthenticated<IAppManifestApi>("dataServicesToken", refitSettings: settings)
            .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

        services.AddRefitClientAuthenticated<ILicensesApi>("dataServicesToken", refitSettings: settings)
            .ConfigureHttpClient(c => c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

        // IMonitorApi is registered with plain AddRefitClient, so its requests are not tied to the
        // "dataServicesToken" request.
        services.AddRefitClient<IMonitorApi>(settings).ConfigureHttpClient(c =>
            c.BaseAddress = new Uri(sdkCredentials.ApiUrl));

        return services;
    }

    public static IServiceCollection AddDataServicesApiSdk(this IServiceCollection services, IConfiguration config)
    {
        // Registers options binding for later IOptions consumers. The next line binds a separate
        // instance right away, because registration needs the values before the container is
        // built.
        services.AddConfigurationOfT<DataServicesSdkCredentials>(config);
        // The section key is "DataServicesSdkCredentials". A missing section yields default
        // property values, which then flow into the token request and the Uri constructor.
        var sdkCredentials = config.BindConfig<DataServicesSdkCredentials>();
        return services.AddDataServicesApiSdk(sdkCredentials);
    }
}
