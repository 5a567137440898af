/*
 * Declares a Refit client with one authorized PUT that sends a CDN configuration command as the
 * request body and returns the wrapped upsert result.
 */
using Files.Api.Contracts.V1.CdnConfigurations.Commands.UpsertStorageConfiguration;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Files.Api.Sdk.Apis
{
    [Headers("Authorization: Bearer")]
    public interface ICdnConfigurationApi
    {
        [Put("/api/v1/CdnConfiguration")]
        Task<ApiResponse<UpsertCdnConfigurationResponseApi>> UpsertAsync(UpsertCdnConfigurationCommandApi command, CancellationToken cancellationToken = default);
    }
}
