/*
 * Declares a Refit client for CDNs and for the credentials nested under a CDN id. Each call
 * returns the response wrapped together with its status.
 */
using Files.Api.Contracts.V1.Cdn.Commands.CreateCdn;
using Files.Api.Contracts.V1.Cdn.Queries.GetCdnById;
using Files.Api.Contracts.V1.CdnCredentials.Commands.CreateCdnCredentials;
using Files.Api.Contracts.V1.CdnCredentials.Queries.GetCdnCredentialsById;
using Refit;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Files.Api.Sdk.Apis
{
    /// <summary>
    /// Every request from this interface sends the Bearer scheme header, but the attribute holds no
    /// token value.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface ICdnApi
    {
        [Post("/api/v1/Cdn")]
        Task<ApiResponse<CreateCdnResponseApi>> CreateAsync(CreateCdnCommandApi command, CancellationToken cancellationToken = default);
        [Get("/api/v1/Cdn/{id}")]
        Task<ApiResponse<CdnResponseApi>> GetByIdAsync(Guid id, CancellationToken cancellationToken = default);

        [Post("/api/v1/Cdn/{cdnId}/CdnCredentials")]
        Task<ApiResponse<CreateCdnCredentialsResponseApi>> CreateCdnCredentialsAsync(Guid cdnId, CreateCdnCredentialsCommandApi command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Refit fills {placeholders} by parameter name, so this template and the parameter
        /// spelling must change together.
        /// </summary>
        [Get("/api/v1/Cdn/{cdnId}/CdnCredentials/{cdnCrendentialsId}")]
        Task<ApiResponse<CdnCredentialsResponseApi>> GetCdnCredentialsByIdAsync(Guid cdnId, Guid cdnCrendentialsId, CancellationToken cancellationToken = default);
    }
}
