/*
 * Public entry point that runs an upload command, cancellable by the given token.
 */
using System.Threading;
using System.Threading.Tasks;
using Files.Sdk.Flow.Commands;

namespace Files.Sdk.Public
{
    public interface IFilesSdkUploader
    {
        Task UploadAsync(UploadCommand uploadCommand, CancellationToken cancellationToken);
    }
}
