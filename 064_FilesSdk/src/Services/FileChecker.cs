/*
 * Decides whether a file with a given hash is present at a store or cache location by requiring
 * both that the path exists and that the file's SHA equals the hash.
 */
namespace Files.Sdk.Services
{
    internal class FileChecker : IFileChecker
    {
        private readonly IFileSystemManager _fileSystemManager;
        private readonly IHashCalculator _hashCalculator;
        private readonly IPathFactory _pathFactory;

        public FileChecker(IFileSystemManager fileSystemManager,
            IHashCalculator hashCalculator,
            IPathFactory pathFactory)
        {
            _fileSystemManager = fileSystemManager;
            _hashCalculator = hashCalculator;
            _pathFactory = pathFactory;
        }

        public bool ExistsOnStoreFullPath(string hash, string storeFullPath)
        {
            // The && short-circuit skips hashing when the file is absent, and the comparison is
            // ordinal, so hashes that differ only in letter case fail.
            return _fileSystemManager.Exists(storeFullPath) && _hashCalculator.ShaFromFile(storeFullPath) == hash;
        }

        public bool ExistsOnStorePathByHash(string hash, string storePath)
        {
            // The path factory builds the full path from the hash and base path, unlike
            // ExistsOnStoreFullPath, which takes the path ready-made.
            var storeFullPath = _pathFactory.CreateStoreFullPathByHash(hash, storePath);
            return _fileSystemManager.Exists(storeFullPath) && _hashCalculator.ShaFromFile(storeFullPath) == hash;
        }
        
        public bool ExistsOnCacheByHash(string hash, string cachePath)
        {
            var cacheFullPath = _pathFactory.CreateCacheFullPathByHash(hash, cachePath);
            return _fileSystemManager.Exists(cacheFullPath) && _hashCalculator.ShaFromFile(cacheFullPath) == hash;
        }
    }
}
