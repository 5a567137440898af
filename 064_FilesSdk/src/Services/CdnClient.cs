/*
 * Fetches a file's bytes over HTTP from a CDN and returns them only when their SHA matches the
 * queued hash. The CDN URL and base path are loaded once through the configurations service for
 * this client's context and then reused. Each request carries the context id in a header, and
 * non-OK responses and hash mismatches surface as exceptions on the returned observable.
 */
using System;
using System.Net.Http;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Files.Sdk.Domain;
using Files.Sdk.Domain.Exceptions;
using Files.Sdk.HttpHandlers;

namespace Files.Sdk.Services
{
    internal class CdnClient : IDownloadClient, IDisposable
    {
        private readonly IHashCalculator _hashCalculator;
        private readonly IClientCdnConfigurations _cdnConfigurations;
        private string _cdnUrl;
        private string _cdnBasePath;
        private readonly Guid _context;
        private readonly HttpClient _httpClient;
        private bool _disposed = false;

        public CdnClient(IClientContext clientContext, IHashCalculator hashCalculator,
            IHttpClientFactory httpClientFactory, IClientCdnConfigurations cdnConfigurations)
        {
            _hashCalculator = hashCalculator;
            _cdnConfigurations = cdnConfigurations;
            _context = clientContext.Context;
            _httpClient = httpClientFactory.CreateClient("CdnAuthenticated");
        }
        
        public System.IObservable<byte[]> Download(DownloadQueueFile file, CancellationToken cancellationToken)
        {
            // The async operation starts when Download is called, not on subscription, and any
            // exception it throws reaches subscribers as OnError.
            return DownloadOperation(file, cancellationToken).ToObservable();
        }
        
        private async Task<byte[]> DownloadOperation(DownloadQueueFile file, CancellationToken cancellationToken)
        {
            var fileUri = await CreateUriToFile(file, cancellationToken);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, fileUri);
            // The client context Guid is sent as a string in the header named by
            // CdnAuthorizationMessageHandler.
            requestMessage.Headers.Add(CdnAuthorizationMessageHandler.RequestHeaderNameForClientContext, 
                _context.ToString()); 
            using var response = await _httpClient.SendAsync(requestMessage, cancellationToken);

            // Only 200 counts as success; any other status, including other 2xx codes, throws
            // before the body is read.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw BuildException(response);
            }
            
            var responseContent = await ReadResponseContentStream(response);
            var hashString = _hashCalculator.ShaFromBytes(responseContent);

            // The hash is computed over the whole body held in memory and compared by ordinal
            // string equality, so a difference only in letter case still counts as a mismatch.
            if (hashString != file.Hash)
            {
                throw new InvalidHashException(hashString, file.Hash);
            }
            
            return responseContent;
        }

        private static async Task<byte[]> ReadResponseContentStream(HttpResponseMessage response)
        {
            return await response.Content.ReadAsByteArrayAsync();
        }

        private System.Exception BuildException(HttpResponseMessage response)
        {
            var failMessage =
                $"Download {response.RequestMessage.RequestUri} failed with status {response.StatusCode} and reason {response.ReasonPhrase}";

            // For example, a 500 response yields the connectivity exception, while a 404 or 503
            // yields DownloadFailedException.
            if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
            {
                return new DownloadFailedDueToCdnConnectivityException(failMessage);
            }

            return new DownloadFailedException(failMessage);
        }

        protected async Task<Uri> CreateUriToFile(DownloadQueueFile file, CancellationToken cancellationToken)
        {
            var (cdnUrl, cdnBasePath) = await GetCdnConfigurations(cancellationToken);
            
            // EscapeDataString also encodes slashes, so the whole storage path becomes a single
            // escaped segment resolved against cdnUrl; under standard relative resolution, a
            // cdnUrl without a trailing slash loses its last segment.
            return new Uri(new Uri(cdnUrl), Uri.EscapeDataString(file.GetStorageFullPath(cdnBasePath)));
        }

        private async Task<(string, string)> GetCdnConfigurations(CancellationToken cancellationToken)
        {
            // The cache is keyed only on a non-blank URL, so if the service returns a blank URL
            // the next call asks it again.
            if (!string.IsNullOrWhiteSpace(_cdnUrl))
            {
                return (_cdnUrl, _cdnBasePath);
            }

            var cdnConfiguration = await _cdnConfigurations.CreateAsync(_context, cancellationToken);
            _cdnUrl = cdnConfiguration.Url;
            _cdnBasePath = cdnConfiguration.BasePath;
            
            return (_cdnUrl, _cdnBasePath);
        }

        public void Dispose()
        {
            // Calls after the first do nothing.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _httpClient?.Dispose();
        }
    }
}
