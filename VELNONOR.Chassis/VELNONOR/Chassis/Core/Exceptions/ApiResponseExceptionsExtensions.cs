using System.Threading.Tasks;
using Refit;

namespace VELNONOR.Chassis.Core.Exceptions
{
    public static class ApiResponseExceptionsExtensions
    {
        /// <summary>
        /// Throws the response's ApiException when its status is not a success; otherwise hands the
        /// response back. Refit's own check does the work.
        /// </summary>
        public static Task<ApiResponse<T>> EnsureSuccessStatusCodeAsync<T>(this ApiResponse<T> response)
        {
            return response.EnsureSuccessStatusCodeAsync().AsTask();
        }
    }
}
