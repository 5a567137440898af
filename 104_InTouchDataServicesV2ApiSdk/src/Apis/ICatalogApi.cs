using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests.Queries;
using InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Apis;

/// <summary>
/// Catalog Api Interface
/// </summary>
[Headers("Authorization: Bearer")]
public interface ICatalogApi
{
    /// <summary>
    /// Get available application
    /// </summary>
    /// <param name="channels">Channel names on which the application is located</param>
    /// <returns>A list of available applications</returns>
    [Get("/api/v1/catalog/applications")]
    Task<ApiResponse<IEnumerable<AvailableAppResponse>>> GetAvailableApplicationsAsync(
        string[] channels = null);

    /// <summary>
    /// Get available applications per license
    /// </summary>
    /// <param name="query">Query to get available apps for provided license</param>
    /// <returns>A list of available apps per license</returns>
    [Post("/api/v1/catalog/applications/licenses")]
    Task<ApiResponse<IEnumerable<AvailableAppPerLicenseResponse>>> GetAvailableApplicationsPerLicenseAsync(
        GetAvailableApplicationsPerLicenseQuery query);

    /// <summary>
    /// Get available channels
    /// </summary>
    /// <param name="access">Channel access type</param>
    /// <returns>A list of available channels</returns>
    [Get("/api/v1/catalog/channels")]
    Task<ApiResponse<AvailableChannelsResponse>> GetAvailableChannelsAsync(
        AccessType access = AccessType.Public);
}
