namespace Files.Sdk.Domain
{
    /// <summary>
    /// A local file given to an upload: where it is, under which relative path and name it is
    /// stored, and the extension and version registered with it.
    /// </summary>
    public class UploadFile
    {
        public string LocalFileFullPath { get; }
        public string StoreRelativePath { get; }
        public string Extension { get; }
        public string Version { get; }
        public UploadFileNameStrategy NameStrategy { get; }
        public string StorageNameOverride { get; }

        public UploadFile(string localFileFullPath, string storeRelativePath, string extension, string version,
            UploadFileNameStrategy nameStrategy = UploadFileNameStrategy.Hash, string storageNameOverride = null)
        {
            LocalFileFullPath = localFileFullPath;
            StoreRelativePath = storeRelativePath;
            Extension = extension;
            Version = version;
            NameStrategy = nameStrategy;
            StorageNameOverride = storageNameOverride;
        }
    }
}
