/*
 * Exposes five authorized Refit API clients through one entry point. The health check client is
 * not included.
 */
using Files.Api.Sdk.Apis;

namespace Files.Api.Sdk
{
    public interface IFilesSdkClient
    {
        IFilesContextApi FilesContext { get; }
        ICdnApi Cdn { get; }
        ICdnConfigurationApi CdnConfiguration { get; }
        IStorageApi Storage { get; }
        IStorageConfigurationApi StorageConfiguration { get; }
    }
}
