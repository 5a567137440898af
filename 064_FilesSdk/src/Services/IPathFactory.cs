/*
 * Builds a file's full store or cache path from its hash.
 */
namespace Files.Sdk.Services
{
    internal interface IPathFactory
    {
        string CreateStoreFullPathByHash(string hash, string localStorePath);
        string CreateCacheFullPathByHash(string hash, string localCacheRootPath);
    }
}
