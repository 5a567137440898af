/*
 * Contract for downloading manifest fonts into a local store, given a cache root path and a
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.Workflows.Services.Fonts
{
    public interface IFontsDownloader
    {
        Task DownloadAsync(
            IReadOnlyCollection<Font> fonts,
            string localStorePath,
            string localCacheRootPath,
            CancellationToken cancellationToken);
    }
}
