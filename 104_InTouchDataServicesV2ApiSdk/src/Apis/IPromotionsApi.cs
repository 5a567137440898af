using System.Threading.Tasks;
using InTouch.DataServicesV2.Api.Contracts.V1.Promotions.Requests;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Apis;

/// <summary>
/// Promotions api interface
/// </summary>
[Headers("Authorization: Bearer")]
public interface IPromotionsApi
{
    /// <summary>
    /// Promotes a build by app and channel or updates an existing promotion
    /// </summary>
    /// <param name="applicationName">Application name</param>
    /// <param name="request">Build promotion request</param>
    /// <returns>Request Status</returns>
    [Put("/api/v1/promotions/{applicationName}")]
    Task<ApiResponse<string>> BuildPromotionAsync(string applicationName, 
        [Body] BuildPromotionRequest request);

    /// <summary>
    /// Disable a build promotion by application and channel name
    /// </summary>
    /// <param name="applicationName">Application name</param>
    /// <param name="request">Disable build promotion request</param>
    /// <returns>Request Status</returns>
    [Patch("/api/v1/promotions/{applicationName}/disable")]
    Task<ApiResponse<string>> DisableBuildPromotionAsync(string applicationName,
        [Body] DisableBuildPromotionRequest request);
}
