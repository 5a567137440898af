using System.Threading.Tasks;
using InTouch.DataServicesV2.Api.Contracts.V1.Authorizations.Responses;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Apis;

/// <summary>
/// Authorization api interface
/// </summary>
[Headers("Authorization: Bearer")]
public interface IAuthorizationApi
{
    /// <summary>
    /// Get a storage client configuration
    /// </summary>
    /// <returns>Storage client configuration to communicate between a client and storage provider</returns>
    [Get("/api/v1/authorization/download-config")]
    Task<ApiResponse<StorageDownloadClientConfigurationResponse>> GetFileDownloadConfigurationAsync();
    
    /// <summary>
    /// Get a storage client configuration
    /// </summary>
    /// <returns>Storage client configuration to communicate between a client and storage provider</returns>
    [Get("/api/v1/authorization/upload-config")]
    Task<ApiResponse<StorageUploadClientConfigurationResponse>> GetFileUploadConfigurationAsync();
}
