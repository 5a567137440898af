/*
 * Contract for downloading the files named by a set of hashes into a local store, given a context
 * Guid, a cache root path and a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace InTouch.Workflows.Services.Files
{
    public interface IFilesDownloader
    {
        Task DownloadAsync(
            IReadOnlyCollection<string> hashes,
            Guid context,
            string localStorePath,
            string localCacheRootPath,
            CancellationToken cancellationToken);
    }
}
