/*
 * Joins a URL-encoded hash to a root folder, so Base64 characters such as '/' and '+' become
 * escapes rather than path separators. An empty cache root gives an empty path.
 */
using System.IO;
using System.Web;

namespace Files.Sdk.Services {
    internal class PathFactory : IPathFactory {
        public string CreateStoreFullPathByHash(string hash, string localStorePath) {
            return Path.Combine(localStorePath, HttpUtility.UrlEncode(hash));
        }
        public string CreateCacheFullPathByHash(string hash, string localCacheRootPath) {
            return string.IsNullOrEmpty(localCacheRootPath) ? "" : Path.Combine(localCacheRootPath, HttpUtility.UrlEncode(hash));
        }
    }
}
