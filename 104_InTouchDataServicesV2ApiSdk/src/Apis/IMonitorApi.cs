using System.Threading.Tasks;
using Refit;

namespace InTouch.DataServicesV2.Api.Sdk.Apis;

/// <summary>
/// Monitor Api Interface
/// </summary>
public interface IMonitorApi
{
    /// <summary>
    /// Check API status
    /// </summary>
    [Get("/api/health")]
    Task<ApiResponse<string>> CheckAsync();
}
