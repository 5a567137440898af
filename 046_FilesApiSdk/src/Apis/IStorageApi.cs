/*
 * Declares a Refit client for storages and for the credentials nested under a storage id.
 * Responses come back wrapped with their status.
 */
using Files.Api.Contracts.V1.Storages.Commands.CreateStorage;
using Files.Api.Contracts.V1.Storages.Queries.GetStorageById;
using Files.Api.Contracts.V1.StorageCredentials.Commands.CreateStorageCredentials;
using Files.Api.Contracts.V1.StorageCredentials.Queries.GetStorageCredentialsById;
using Refit;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Files.Api.Sdk.Apis
{
    /// <summary>
    /// Every request here carries the Bearer scheme header, and no token is given in the attribute.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IStorageApi
    {
        [Post("/api/v1/Storage")]
        Task<ApiResponse<CreateStorageResponseApi>> CreateAsync(CreateStorageCommandApi command, CancellationToken cancellationToken = default);
        [Get("/api/v1/Storage/{id}")]
        Task<ApiResponse<StorageResponseApi>> GetByIdAsync(Guid id, CancellationToken cancellationToken = default);

        /// <summary>
        /// storageId fills the path, while the command becomes the request body.
        /// </summary>
        [Post("/api/v1/Storage/{storageId}/StorageCredentials")]
        Task<ApiResponse<CreateStorageCredentialsResponseApi>> CreateStorageCredentialsAsync(Guid storageId, CreateStorageCredentialsCommandApi command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Both ids bind to placeholders by name, so renaming a parameter alone breaks the route.
        /// </summary>
        [Get("/api/v1/Storage/{storageId}/StorageCredentials/{storageCredentialsId}")]
        Task<ApiResponse<StorageCredentialsResponseApi>> GetStorageCredentialsByIdAsync(Guid storageId, Guid storageCredentialsId, CancellationToken cancellationToken = default);
    }
}
