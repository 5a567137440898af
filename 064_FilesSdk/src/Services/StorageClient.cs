/*
 * Transfers files between local disk and an S3 bucket for one file context, with each transfer
 * exposed as an observable over an async operation. The S3 client is built on first use from
 * storage configuration and session credentials fetched through the Files API. It is rebuilt under
 * a semaphore when a request returns Unauthorized or Forbidden, at most twice per transfer. Bucket
 * name and base path are fetched once and then kept. Downloads are buffered in memory and uploads
 * are read in full, and both are checked against the expected Base64 SHA-1 hash.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Files.Api.Contracts.V1.StorageConfigurations.Queries.GetStorageConfiguration;
using Files.Api.Contracts.V1.StorageTokens.Queries.GetStorageToken;
using Files.Sdk.Domain;
using Files.Sdk.Domain.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Polly;

namespace Files.Sdk.Services {
    /// <summary>
    /// UploadClientsCache resolves this class per context and keeps it, so the client, the bucket
    /// fields and the semaphore below last as long as that cache entry.
    /// </summary>
    internal class StorageClient : IUploadClient, IDownloadClient {
        /// <summary>
        /// Serialises rebuilds of _client. Concurrent transfers that all hit a 401 or 403 refresh
        /// one after another, and each one still fetches new credentials.
        /// </summary>
        private readonly SemaphoreSlim _clientSemaphore = new SemaphoreSlim(initialCount: 1);
        private readonly IHashCalculator _hashCalculator;
        private readonly IFileSystemManager _fileSystemManager;
        private readonly IClientStorageCredentials _clientStorageCredentials;
        private readonly IClientStorageConfigurations _clientStorageConfigurations;
        private readonly LocalStorageClientConfigurations _clientConfigurations;
        
        /// <summary>
        /// Null until first use and again after Dispose. A refresh replaces it whole, so a request
        /// already holding the previous instance keeps using that one.
        /// </summary>
        private IAmazonS3 _client;
        private readonly Guid _context;
        /// <summary>
        /// Filled once by GetStorageClientConfigurations and not refreshed afterwards, even when
        /// the credentials are.
        /// </summary>
        private string _bucketName;
        private string _bucketBasePath;
        
        private TimeSpan TimeOut => TimeSpan.FromSeconds(_clientConfigurations.TimeOutInSeconds);
        private int MaxErrorRetry => _clientConfigurations.MaxErrorRetry;
        private bool _disposed;

        public StorageClient(IConfiguration config, IClientContext clientContext, IHashCalculator hashCalculator,
            IFileSystemManager fileSystemManager, IClientStorageCredentials clientStorageCredentials,
            IClientStorageConfigurations clientStorageConfigurations) {
            _context = clientContext.Context;

            _hashCalculator = hashCalculator;
            _fileSystemManager = fileSystemManager;
            _clientStorageCredentials = clientStorageCredentials;
            _clientStorageConfigurations = clientStorageConfigurations;
            _clientConfigurations = new LocalStorageClientConfigurations();
            // Bind copies root-level keys named TimeOutInSeconds and MaxErrorRetry onto the
            // defaults; keys absent from config leave 420 and 3 in place.
            config.Bind(_clientConfigurations);
        }

        public IObservable<byte[]> Download(DownloadQueueFile file, CancellationToken cancellationToken) {
            // In both Download and Upload, the async operation is started by this call, before any
            // subscription; ToObservable only relays its result or exception.
            return DownloadOperation(file, cancellationToken).ToObservable();
        }

        public IObservable<Unit> Upload(UploadQueueFile file, CancellationToken cancellationToken) {
            return UploadOperation(file, cancellationToken).ToObservable();
        }

        private async Task<byte[]> DownloadOperation(DownloadQueueFile file, CancellationToken cancellationToken) {
            // HandleResult treats a 401 or 403 response as a failure: onRetryAsync rebuilds the
            // client and the delegate then runs again, giving three attempts in all. If the third
            // attempt still returns 401 or 403, Polly returns that response instead of throwing.
            using var response = await Policy
                .HandleResult<GetObjectResponse>(response => // Status: Forbidden | Unauthorized
                    response.HttpStatusCode == HttpStatusCode.Unauthorized ||
                    response.HttpStatusCode == HttpStatusCode.Forbidden
                ) // When we catch a HandleResult we Retry => RefreshCredentialsAndCreateStorageClient to get new creds
                .RetryAsync(retryCount: 2, onRetryAsync: async (_, _) => await RefreshCredentialsAndCreateStorageClient(cancellationToken))
                .ExecuteAsync(async () => { // If we catch an AmazonS3Exception we don't retry and simply throw.
                    // Client and bucket are read inside the delegate so that each attempt picks up
                    // the client the last retry rebuilt.
                    var client = await EnsureStorageClient(cancellationToken);
                    var (bucketName, bucketBasePath) = await GetStorageClientConfigurations(cancellationToken);
                    return await DownloadOperation(client, bucketName, bucketBasePath, file, cancellationToken);
                });

            byte[] bytes;
            using (var memoryStream = new MemoryStream())
            {
                // The whole object is buffered in memory, read in chunks of at most 81920 bytes,
                // before the hash can be checked.
                await response.ResponseStream.CopyToAsync(memoryStream, 81920, cancellationToken);
                bytes = memoryStream.ToArray();
            }

            var hash = _hashCalculator.ShaFromBytes(bytes);
            // The comparison is ordinal, so the expected hash must be the same case-sensitive
            // Base64 SHA-1 text that HashCalculator produces.
            if (hash != file.Hash)
                throw new InvalidHashException(hash, file.Hash);
            return bytes;
        }

        private async Task UploadOperation(UploadQueueFile file, CancellationToken cancellationToken) {
            // Both checks run before any network call. A hash mismatch is also reported as
            // FileNotFoundException, with the expected hash in the message.
            if (!_fileSystemManager.Exists(file.LocalFileFullPath))
                throw new FileNotFoundException("File not found at " + file.LocalFileFullPath);

            // These bytes serve only the hash check; the put below reads the file again through
            // FilePath.
            var bytes = await _fileSystemManager.ReadBytesAsync(file.LocalFileFullPath, cancellationToken);
            
            if (_hashCalculator.ShaFromBytes(bytes) != file.Hash)
                throw new FileNotFoundException("File not found at " + file.LocalFileFullPath + " with hash " + file.Hash);

            await Policy
                .HandleResult<PutObjectResponse>(response => // Status: Forbidden | Unauthorized
                    response.HttpStatusCode == HttpStatusCode.Unauthorized ||
                    response.HttpStatusCode == HttpStatusCode.Forbidden
                ) // When we catch a HandleResult we Retry => RefreshCredentialsAndCreateStorageClient to get new creds
                .RetryAsync(retryCount: 2, onRetryAsync: async (_, _) => await RefreshCredentialsAndCreateStorageClient(cancellationToken))
                .ExecuteAsync(async () => { // If we catch an AmazonS3Exception we don't retry and simply throw.
                    var client = await EnsureStorageClient(cancellationToken);
                    var (bucketName, bucketBasePath) = await GetStorageClientConfigurations(cancellationToken);
                    return await UploadOperation(client, bucketName, bucketBasePath, file, cancellationToken);
                });
        }
        
        private static async Task<PutObjectResponse> UploadOperation(IAmazonS3 client, string bucketName, string bucketBasePath, UploadQueueFile file, CancellationToken cancellationToken) {
            // The object key comes from the file's storage path under the bucket base path, and
            // AutoCloseStream lets the SDK close the stream it opens on FilePath.
            var putObjectRequest = new PutObjectRequest {
                BucketName = bucketName,
                Key = file.GetStorageFullPath(bucketBasePath),
                AutoCloseStream = true,
                FilePath = file.LocalFileFullPath,
                ServerSideEncryptionMethod = ServerSideEncryptionMethod.None
            };

            var response = await client.PutObjectAsync(putObjectRequest, cancellationToken);
            return response;
        }
        
        private static async Task<GetObjectResponse> DownloadOperation(IAmazonS3 client, string bucketName, string bucketBasePath, QueueFile file, CancellationToken cancellationToken) {
            var request = new GetObjectRequest {
                BucketName = bucketName,
                Key = file.GetStorageFullPath(bucketBasePath)
            };

            // The response is returned undisposed; the caller owns it and its stream and disposes
            // both through its using declaration.
            var response = await client.GetObjectAsync(request, cancellationToken);
            return response;
        }

        private async Task<IAmazonS3> EnsureStorageClient(CancellationToken cancellationToken) {
            if (_client == null)
                await RefreshCredentialsAndCreateStorageClient(cancellationToken);
            return _client;
        }

        private async Task
            RefreshCredentialsAndCreateStorageClient(CancellationToken cancellationToken) {
            // If cancellation fires while waiting, the semaphore was never taken, and the release
            // in finally is not reached because try begins after the wait.
            await _clientSemaphore.WaitAsync(cancellationToken);
            try {
                // Configuration is fetched before credentials; if either call throws, _client
                // keeps its previous value.
                var clientConfigurations = await _clientStorageConfigurations.CreateAsync(_context, cancellationToken);
                var clientCredentials = await _clientStorageCredentials.CreateAsync(_context, cancellationToken);
                _client = CreateS3Client(clientConfigurations, clientCredentials, TimeOut, MaxErrorRetry);
            } finally {
                _clientSemaphore.Release();
            }
        }

        private async Task<(string bucketName, string bucketBasePath)> GetStorageClientConfigurations(CancellationToken cancellationToken) {
            if (string.IsNullOrWhiteSpace(_bucketName)) { // Null Means Unresolved
                // This repeats the configuration call that the client build makes. The bucket
                // fields take the name and base path from the first response with a non-blank
                // name.
                var clientConfigurations = await _clientStorageConfigurations.CreateAsync(_context, cancellationToken);
                _bucketName = clientConfigurations.Name!;
                _bucketBasePath = clientConfigurations.BasePath!;
            }

            return (_bucketName, _bucketBasePath);
        }

        private static IAmazonS3 CreateS3Client(StorageConfigurationResponseApi clientConfigurations, StorageTokenResponseApi clientCredentials, TimeSpan timeOut, int maxErrorRetry) {
            var credentials = new SessionAWSCredentials(
                clientCredentials.AccessKey, 
                clientCredentials.SecretKey,
                clientCredentials.SessionToken
            );

            // These SDK-level retry and timeout settings act inside each S3 call, separate from
            // the Polly retries that wrap whole attempts.
            var config = new AmazonS3Config {
                Timeout = timeOut,
                MaxErrorRetry = maxErrorRetry,
                ThrottleRetries = true
            };

            // Matching ignores case, so a configured "EU-WEST-1" resolves to eu-west-1. A name
            // that no SDK region carries throws InvalidCastException before any client is built.
            var resolvedRegion =
                RegionEndpoint.EnumerableAllRegions.FirstOrDefault(region => // This prevents Unknown System Names.
                    region.SystemName.Equals(clientConfigurations.Region, StringComparison.InvariantCultureIgnoreCase)
                );
                
            if (resolvedRegion is not null)
                config.RegionEndpoint = resolvedRegion;
            else
                throw new InvalidCastException("Configured Bucket Region is Invalid " +
                                               clientConfigurations.Region);

            return new AmazonS3Client(credentials, config);
        }

        public void Dispose() {
            // The flag makes repeat calls no-ops. After disposal _client is null, so a later
            // transfer would build a fresh client.
            if (_disposed) return;
            _disposed = true;
            _client?.Dispose();
            _client = null;
        }
    }
}
