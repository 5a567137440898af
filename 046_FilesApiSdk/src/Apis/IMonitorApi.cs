/*
 * Declares an unauthenticated health check: a GET to /api/health with the body read as a string.
 */
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Files.Api.Sdk.Apis
{
    public interface IMonitorApi
    {
        [Get("/api/health")]
        Task<ApiResponse<string>> CheckAsync(CancellationToken cancellationToken = default);
    }
}
