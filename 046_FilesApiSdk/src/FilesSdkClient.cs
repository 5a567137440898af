/*
 * Bundles the five Refit clients registered under the "filesToken" name into one object that the
 * container builds by constructor injection. Callers can take a single IFilesSdkClient, and each
 * client is set once and exposed read-only.
 */
using Files.Api.Sdk.Apis;

namespace Files.Api.Sdk
{
    public class FilesSdkClient : IFilesSdkClient
    {
        public FilesSdkClient(
            IFilesContextApi filesContext, 
            ICdnApi cdn,
            ICdnConfigurationApi cdnConfiguration,
            IStorageApi storage,
            IStorageConfigurationApi storageConfiguration)
        {
            FilesContext = filesContext;
            Cdn = cdn;
            CdnConfiguration = cdnConfiguration;
            Storage = storage;
            StorageConfiguration = storageConfiguration;
        }

        public IFilesContextApi FilesContext { get; }
        public ICdnApi Cdn { get; }
        public ICdnConfigurationApi CdnConfiguration { get; }
        public IStorageApi Storage { get; }
        public IStorageConfigurationApi StorageConfiguration { get; }
    }
}
