using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Requests.Queries;
using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;
using InTouch.DataServicesV2.Api.Contracts.V1.Requests.Queries;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Apis;

/// <summary>
/// Application Manifest Api Interface
/// </summary>
[Headers("Authorization: Bearer")]
public interface IAppManifestApi
{
    /// <summary>
    /// Get the latest application version (semver)
    /// </summary>
    /// <param name="query">The query parameters to search by</param>
    /// <returns>Application Version response</returns>
    [Get("/api/v1/manifest/latest/versions")]
    Task<ApiResponse<IList<ApplicationVersionResponse>>> GetLatestApplicationsVersionsAsync(
        GetLatestApplicationVersionsQuery query);
    
    /// <summary>
    /// Get Application Manifest by appName
    /// </summary>
    /// <param name="applicationName">Application name</param>
    /// <param name="getAllAppManifestQuery">Query optional param to exclude extra properties</param>
    /// <returns>Application Manifest</returns>
    [Get("/api/v1/manifest/{applicationName}")]
    Task<ApiResponse<ApplicationManifestResponse>> GetByApplicationNameAsync(
        string applicationName,
        GetAllAppManifestQuery getAllAppManifestQuery = null);
    
    /// <summary>
    /// Get all application plugins by application name
    /// </summary>
    /// <param name="applicationName">Application name</param>
    /// <param name="query">Include filters</param>
    /// <returns>List of application plugins</returns>
    [Get("/api/v1/manifest/{applicationName}/plugins")]
    Task<ApiResponse<IList<AppPluginResponse>>> GetAllAppPluginsAsync(
        string applicationName, 
        GetAllAppPluginsQuery query);
    
    /// <summary>
    /// Get available application builds versions by app name and channel
    /// </summary>
    /// <param name="applicationName">Application name</param>
    /// <param name="channelName">Channel (Optional). If not specified, will get all versions for all channels</param>
    /// <returns>List of application builds versions</returns>
    [Get("/api/v1/manifest/{applicationName}/versions")]
    Task<ApiResponse<IList<BuildVersionResponse>>> GetBuildVersionsPerAppAndChannelAsync(
        string applicationName,
        string channelName = null);
    
    /// <summary>
    /// Get available channels per application 
    /// </summary>
    /// <param name="applicationName">Application name</param>
    /// <param name="includePrivateChannels">A boolean whether to include private channels</param>
    /// <returns>List of available channels per application </returns>
    [Get("/api/v1/manifest/{applicationName}/channels")]
    Task<ApiResponse<IList<AvailableChannelsPerAppResponse>>> GetAvailableChannelsPerAppAsync(
        string applicationName,
        bool includePrivateChannels = false);
}
