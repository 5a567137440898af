/*
 * Public entry point that runs a download-by-hash command, cancellable by token.
 */
using System.Threading;
using System.Threading.Tasks;
using Files.Sdk.Flow.Commands;

namespace Files.Sdk.Public
{
    public interface IFilesSdkDownloader
    {
        Task DownloadAsync(DownloadByHashCommand downloadCommand, CancellationToken cancellationToken);
    }
}
