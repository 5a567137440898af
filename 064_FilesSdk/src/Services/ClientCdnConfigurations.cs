/*
 * Fetches the CDN configuration for a file context through the Files API client. A failed response
 * is logged with its status code and error text before EnsureSuccessStatusCodeAsync is awaited on
 * it, so the log entry is written whatever that call then does.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Files.Api.Contracts.V1.CdnConfigurations.Queries.GetCdnConfiguration;
using Files.Api.Sdk;
using Files.Api.Sdk.Extensions;
using Microsoft.Extensions.Logging;

namespace Files.Sdk.Services {
    internal class ClientCdnConfigurations : IClientCdnConfigurations {
        private readonly IFilesSdkClient _filesSdkClient;
        private readonly ILogger _logger;

        public ClientCdnConfigurations(IFilesSdkClient filesSdkClient, ILogger<ClientCdnConfigurations> logger) {
            _filesSdkClient = filesSdkClient;
            _logger = logger;
        }

        public async Task<CdnConfigurationResponseApi> CreateAsync(Guid context, CancellationToken cancellationToken) {
            var response = await _filesSdkClient.FilesContext.GetCdnConfigurationByFileContextIdAsync(context, cancellationToken);
            if (!response.IsSuccessStatusCode)
                _logger.LogError($"Failed to get cdn storage configurations with status code {response.StatusCode}: {response.Error}");

            await response.EnsureSuccessStatusCodeAsync();
            // Content is returned unchecked, so an empty successful body reaches the caller as
            // null.
            return response.Content!;
        }
    }
}
