/*
 * Reads a named asset either as typed content or as a file location.
 */
using System.IO;

namespace InTouch.Bootstrap.Services.Adapters
{
    public interface IAssetsAdapter
    {
        T GetContent<T>(string assetName);
        FileInfo GetPath(string assetName);
    }
}
