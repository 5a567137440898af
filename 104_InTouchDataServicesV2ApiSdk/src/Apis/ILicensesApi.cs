using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.DataServicesV2.Api.Contracts.V1.Licenses.Responses;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Apis;

/// <summary>
/// Licenses api interface
/// </summary>
[Headers("Authorization: Bearer")]
public interface ILicensesApi
{
    /// <summary>
    /// Get All Licenses
    /// </summary>
    /// <returns>All licenses available</returns>
    [Get("/api/v1/licenses")]
    Task<ApiResponse<IEnumerable<LicenseResponse>>> GetAllAsync();
}
