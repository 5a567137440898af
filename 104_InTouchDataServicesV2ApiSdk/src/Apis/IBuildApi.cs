using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;
using InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests.Queries;
using InTouch.DataServicesV2.Api.Contracts.V1.Builds.Responses;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Apis;

/// <summary>
/// Build api interface
/// </summary>
[Headers("Authorization: Bearer")]
public interface IBuildApi
{
    /// <summary>
    /// Commit new application manifest
    /// </summary>
    /// <param name="manifest">Application manifest</param>
    /// <returns>Sha of the commit</returns>
    [Post("/api/v1/build/commit")]
    Task<ApiResponse<string>> CommitNewManifestAsync([Body] CommitBuildManifestRequest manifest);
    
    /// <summary>
    /// Commit new application manifests
    /// </summary>
    /// <param name="manifest">Application manifest</param>
    /// <returns>Sha of the commit</returns>
    [Post("/api/v1/build/commits")]
    Task<ApiResponse<string>> CommitNewManifestAsync([Body] IEnumerable<CommitBuildManifestRequest> manifest);
    
    /// <summary>
    /// Verify a build against its manifest commit sha
    /// </summary>
    /// <param name="query">Query parameters section for "verify build" by application name, version and commit sha</param>
    /// <returns>Verification summary</returns>
    [Get("/api/v1/build/verify/{query.ApplicationName}/{query.BuildVersion}/{query.CommitSha}")]
    Task<ApiResponse<BuildVerifyResponse>> VerifyAsync(VerifyBuildQuery query);
    
    /// <summary>
    /// Get file differential by providing two manifests for comparison - current vs a new one
    /// </summary>
    /// <param name="fileDifferential">A request containing two manifests for comparison - current vs new </param>
    /// <returns>File Differential summary response</returns>
    [Post("/api/v1/build/diff")]
    Task<ApiResponse<FileDifferentialResponse>> FileDifferentialAsync([Body] FileDifferentialRequest fileDifferential);
}
