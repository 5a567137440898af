/*
 * Declares a Refit client whose single authorized PUT sends a storage configuration command as the
 * body and returns the wrapped upsert result.
 */
using Files.Api.Contracts.V1.StorageConfigurations.Commands.UpsertStorageConfiguration;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Files.Api.Sdk.Apis
{
    [Headers("Authorization: Bearer")]
    public interface IStorageConfigurationApi
    {
        [Put("/api/v1/StorageConfiguration")]
        Task<ApiResponse<UpsertStorageConfigurationResponseApi>> UpsertAsync(UpsertStorageConfigurationCommandApi command, CancellationToken cancellationToken = default);
    }
}
