/*
 * Declares the Refit client for file contexts. It creates and reads a context, creates and looks
 * up files inside one, and reads the storage and CDN configuration and tokens bound to a context.
 * Calls return IApiResponse, so a non-success status is reported through the response rather than
 * thrown.
 */
using Files.Api.Contracts.V1.Files.Commands.CreateFile;
using Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash;
using Files.Api.Contracts.V1.Files.Queries.GetFileById;
using Files.Api.Contracts.V1.Files.Queries.GetFilesDifferential;
using Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext;
using Files.Api.Contracts.V1.FileContexts.Queries.GetFileContextById;
using Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration;
using Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken;
using Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken;
using Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Files.Api.Sdk.Apis
{
    /// <summary>
    /// Each request carries the Bearer scheme header, but no token value is given here.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IFilesContextApi
    {
        [Post("/api/v1/FilesContext")]
        Task<IApiResponse<CreateFileContextResponseApi>> CreateAsync(CreateFileContextCommandApi command, CancellationToken cancellationToken = default);
        /// <summary>
        /// The template has no {id}, so Refit sends id as a query string value, as in
        /// /api/v1/FilesContext?id=...
        /// </summary>
        [Get("/api/v1/FilesContext")]
        Task<IApiResponse<FileContextResponseApi>> GetByIdAsync(Guid id, CancellationToken cancellationToken = default);

        [Post("/api/v1/FilesContext/{fileContextId}/File")]
        Task<IApiResponse<CreateFileResponseApi>> CreateFileAsync(Guid fileContextId, CreateFileCommandApi command, CancellationToken cancellationToken = default);

        [Get("/api/v1/FilesContext/{fileContextId}/File/{fileId}")]
        Task<IApiResponse<FileResponseApi>> GetFileByIdAndContextIdAsync(Guid fileContextId, Guid fileId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Search uses POST, so the hashes query object travels in the request body. The result is
        /// a list of matching files.
        /// </summary>
        [Post("/api/v1/FilesContext/{fileContextId}/File/Search")]
        Task<IApiResponse<IList<FileResponseApi>>> GetFilesByContextAndHashesAsync(Guid fileContextId, GetFilesByContextAndHashesQueryApi query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Refit binds fileContextId into the path and sends the differential query object as the
        /// JSON body.
        /// </summary>
        [Post("/api/v1/FileContext/{fileContextId}/File/Differential")]
        Task<IApiResponse<IList<FileResponseApi>>> GetDifferentialAsync(Guid fileContextId, GetFilesDifferentialQueryApi query, CancellationToken cancellationToken = default);

        /// <summary>
        /// The four context reads from here on differ only in their path suffix. Each takes just
        /// the context id in the URL and sends no body.
        /// </summary>
        [Get("/api/v1/FilesContext/{fileContextId}/StorageConfiguration")]
        Task<IApiResponse<StorageConfigurationResponseApi>> GetStorageConfigurationByFileContextIdAsync(Guid fileContextId, CancellationToken cancellationToken = default);
        [Get("/api/v1/FilesContext/{fileContextId}/StorageToken")]
        Task<IApiResponse<StorageTokenResponseApi>> GetStorageTokenByFileContextIdAsync(Guid fileContextId, CancellationToken cancellationToken = default);
        [Get("/api/v1/FilesContext/{fileContextId}/CdnConfiguration")]
        Task<IApiResponse<CdnConfigurationResponseApi>> GetCdnConfigurationByFileContextIdAsync(Guid fileContextId, CancellationToken cancellationToken = default);
        [Get("/api/v1/FilesContext/{fileContextId}/CdnToken")]
        Task<IApiResponse<CdnTokenResponseApi>> GetCdnTokenByFileContextIdAsync(Guid fileContextId, CancellationToken cancellationToken = default);
    }
}
