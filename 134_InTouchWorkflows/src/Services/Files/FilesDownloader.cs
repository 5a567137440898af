/*
 * Adapts the workflow's download interface to the files SDK. A download request is packed into a
 * download-by-hash command with its context, store path and cache root, then handed to the SDK
 * downloader.
 */
using Files.Sdk.Flow.Commands;
using Files.Sdk.Public;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace InTouch.Workflows.Services.Files
{
    internal class FilesDownloader : IFilesDownloader
    {
        private readonly IFilesSdkDownloader _filesSdkDownloader;

        public FilesDownloader(IFilesSdkDownloader filesSdkDownloader)
        {
            _filesSdkDownloader = filesSdkDownloader;
        }

        public async Task DownloadAsync(IReadOnlyCollection<string> hashes, Guid context, string localStorePath, string localCacheRootPath, CancellationToken cancellationToken)
        {
            var downloadCommand = new DownloadByHashCommand(hashes, context, localStorePath, localCacheRootPath);
            // The cancellation token is passed to the SDK call unchanged.
            await _filesSdkDownloader.DownloadAsync(downloadCommand, cancellationToken);
        }
    }
}
