/*
 * Builds a file downloader for one download run. Each GenerateDownloader call fetches the download
 * configuration and parses its host type. It then takes the first registered strategy that accepts
 * that type and wraps that strategy's downloader in a cache reader. The wrapper's Download looks
 * for the source's URL-encoded name in the cache's files folder and calls the inner downloader
 * only when no such file exists; Dispose passes straight through to the inner downloader.
 */
using System.Web;
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.DTOs.Downloads;
using InTouch.Downloader.Strategies;
using Velnonor.Logging;

namespace InTouch.Downloader.Services.Downloader;

/// <summary>
/// Asks the Data Services where files are downloaded from, picks the strategy for that host type,
/// and binds the downloader to the setup's cache folder: a file found in the cache is read from
/// there instead of the CDN.
/// </summary>
public class FileDownloaderFactory : IFileDownloaderFactory
{
    private readonly IEnumerable<IFileDownloadStrategy> _strategies;
    private readonly IDataServicesClient _dataServices;
    private readonly ILogger _logger;

    public FileDownloaderFactory(IEnumerable<IFileDownloadStrategy> strategies, IDataServicesClient dataServices, ILogger logger)
    {
        _strategies = strategies;
        _dataServices = dataServices;
        _logger = logger;
    }

    public IFileDownloader GenerateDownloader(string cachePath)
    {
        // Blocks the calling thread until the Data Services answer; a null configuration ends the
        // build with an exception before any strategy is consulted.
        var configuration = _dataServices.GetDownloadConfiguration().Result
                            ?? throw new InvalidOperationException("The download configuration could not be loaded");

        // Any casing of a member name parses; an unknown name makes Enum.Parse throw
        // ArgumentException.
        var hostType = Enum.Parse<DownloadHostType>(configuration.HostType, ignoreCase: true);
        // When several strategies accept the host type, the first one in the injected order wins.
        var strategy = _strategies.FirstOrDefault(s => s.CanDownload(hostType))
                       ?? throw new NotSupportedException($"No download strategy for host type {configuration.HostType}");

        return new CachedFileDownloader(strategy.GetDownloader(configuration), cachePath, _logger);
    }

    private class CachedFileDownloader : IFileDownloader
    {
        private readonly IFileDownloader _downloader;
        private readonly string _cacheFilesFolder;
        private readonly ILogger _logger;

        public CachedFileDownloader(IFileDownloader downloader, string cachePath, ILogger logger)
        {
            _downloader = downloader;
            _logger = logger;
            // A cache folder holds a repository as the setup content downloader writes it.
            _cacheFilesFolder = string.IsNullOrEmpty(cachePath)
                ? null
                : Path.Combine(cachePath, InTouchEnvironment.RepositorySubfolderName, InTouchEnvironment.LegacyFilesSubfolderName);
        }

        public async Task<byte[]> Download(string from, CancellationToken cancellationToken)
        {
            if (_cacheFilesFolder != null)
            {
                // The whole source becomes one file name, so slashes are encoded too: "a/b c.dll"
                // is looked up as "a%2fb+c.dll".
                var cached = Path.Combine(_cacheFilesFolder, HttpUtility.UrlEncode(from));
                if (File.Exists(cached))
                {
                    _logger.Debug($"Reading {from} from the cache {_cacheFilesFolder}");
                    return await File.ReadAllBytesAsync(cached, cancellationToken);
                }
            }

            return await _downloader.Download(from, cancellationToken);
        }

        public void Dispose() => _downloader.Dispose();
    }
}
