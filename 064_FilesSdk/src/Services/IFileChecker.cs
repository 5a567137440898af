/*
 * Answers whether a file with a given hash exists on store paths or in the cache.
 */
namespace Files.Sdk.Services
{
    internal interface IFileChecker
    {
        bool ExistsOnStoreFullPath(string hash, string storeFullPath);
        bool ExistsOnStorePathByHash(string hash, string storePath);
        bool ExistsOnCacheByHash(string hash, string cachePath);
    }
}
