/*
 * Checks a Refit response typed as IApiResponse<T> by casting it to ApiResponse<T>, so any other
 * implementation throws InvalidCastException.
 */
using System.Net.Http;
using System.Threading.Tasks;
using VELNONOR.Chassis.Core.Exceptions;
using Refit;

namespace Files.Api.Sdk.Extensions
{
    public static class ApiResponseExtensions
    {
        public static async Task<IApiResponse<T>> EnsureSuccessStatusCodeAsync<T>(this IApiResponse<T> response)
        {
            var result = await ((ApiResponse<T>) response).EnsureSuccessStatusCodeAsync();
            return result;
        }
    }
}
