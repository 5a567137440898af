/*
 * Declares the per-context fetchers for storage and CDN tokens and configurations; each is the
 * generic IClientCredentials closed over one Files API response contract, so every fetcher has the
 * same shape: give a context Guid and a cancellation token, get that response back asynchronously.
 * The context is passed on each call rather than fixed in the instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration;
using Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken;
using Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration;
using Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken;

namespace Files.Sdk.Services
{
    /// <summary>
    /// Fetches one kind of per-context setting or token from the Files API.
    /// </summary>
    internal interface IClientCredentials<T>
    {
        Task<T> CreateAsync(Guid context, CancellationToken cancellationToken);
    }

    internal interface IClientStorageCredentials : IClientCredentials<StorageTokenResponseApi> { }

    internal interface IClientStorageConfigurations : IClientCredentials<StorageConfigurationResponseApi> { }

    internal interface IClientCdnCredentials : IClientCredentials<CdnTokenResponseApi> { }

    internal interface IClientCdnConfigurations : IClientCredentials<CdnConfigurationResponseApi> { }
}
