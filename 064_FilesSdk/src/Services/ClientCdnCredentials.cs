/*
 * Fetches the CDN token for a file context through the Files API client. A failed call is logged
 * with its status code and error before EnsureSuccessStatusCodeAsync handles the response, and the
 * content is then returned without a null check.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Files.Api.Contracts.V1.CdnTokens.Queries.GetCdnToken;
using Files.Api.Sdk;
using Files.Api.Sdk.Extensions;
using Microsoft.Extensions.Logging;

namespace Files.Sdk.Services {
    internal class ClientCdnCredentials : IClientCdnCredentials {
        private readonly IFilesSdkClient _filesSdkClient;
        private readonly ILogger _logger;

        public ClientCdnCredentials(IFilesSdkClient filesSdkClient, ILogger<ClientCdnCredentials> logger) {
            _filesSdkClient = filesSdkClient;
            _logger = logger;
        }

        public async Task<CdnTokenResponseApi> CreateAsync(Guid context, CancellationToken cancellationToken) {
            // Each call asks the API again and no token is kept, so callers decide when to fetch a
            // fresh one.
            var response = await _filesSdkClient.FilesContext.GetCdnTokenByFileContextIdAsync(context, cancellationToken);
            if (!response.IsSuccessStatusCode)
                _logger.LogError($"Failed to get cdn storage credentials with status code {response.StatusCode}: {response.Error}");

            await response.EnsureSuccessStatusCodeAsync();
            return response.Content!;
        }
    }
}
