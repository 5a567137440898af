/*
 * Fetches the storage configuration for a file context from the Files API through the SDK client
 * and returns its content. When the response is not successful, it logs the status code and error
 * text first.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using VELNONOR.Chassis.Core;
using Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration;
using Files.Api.Sdk.Extensions;
using Files.Sdk.Public;
using Microsoft.Extensions.Logging;

namespace Files.Sdk.Services
{
    class ClientStorageConfigurations : IClientStorageConfigurations
        , IClientCredentials<StorageConfigurationResponseApi>
    {
        readonly Api.Sdk.IFilesSdkClient _filesSdkClient;
        readonly ILogger _logger;

        public ClientStorageConfigurations(Api.Sdk.IFilesSdkClient filesSdkClient, ILogger<ClientStorageConfigurations> logger)
        {
            _filesSdkClient = filesSdkClient;
            _logger = logger;
        }

        /// <summary>
        /// The error is logged before EnsureSuccessStatusCodeAsync is awaited, so the status and
        /// error text are recorded even when that call throws. Content is read only after that
        /// check.
        /// </summary>
        public async Task<StorageConfigurationResponseApi> CreateAsync(Guid context, CancellationToken cancellationToken)
        {
            var response = await _filesSdkClient.FilesContext
                .GetStorageConfigurationByFileContextIdAsync(context, cancellationToken);

            if (!response.IsSuccessStatusCode)
                _logger.LogError($"Failed to get storage configurations with status code {response.StatusCode}: {response.Error}");

            await response.EnsureSuccessStatusCodeAsync();

            return response.Content;
        }
    }
}
