/*
 * Fetches S3 session credentials for a file context through the Files API client. A failed call is
 * logged with its status code and error before EnsureSuccessStatusCodeAsync is awaited, and the
 * content is returned unchecked.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken;
using Files.Api.Sdk;
using Files.Api.Sdk.Extensions;
using Microsoft.Extensions.Logging;

namespace Files.Sdk.Services {
    internal class ClientStorageCredentials : IClientStorageCredentials {
        private readonly IFilesSdkClient _filesSdkClient;
        private readonly ILogger _logger;

        public ClientStorageCredentials(IFilesSdkClient filesSdkClient, ILogger<ClientStorageCredentials> logger) {
            _filesSdkClient = filesSdkClient;
            _logger = logger;
        }

        public async Task<StorageTokenResponseApi> CreateAsync(Guid context, CancellationToken cancellationToken) {
            // Nothing is cached here, so StorageClient's refresh after a 401 or 403 gets a new
            // token from the API each time.
            var response = await _filesSdkClient.FilesContext.GetStorageTokenByFileContextIdAsync(context, cancellationToken);
            if (!response.IsSuccessStatusCode)
                _logger.LogError($"Failed to get storage credentials with status code {response.StatusCode}: {response.Error}");

            await response.EnsureSuccessStatusCodeAsync();
            return response.Content!;
        }
    }
}
