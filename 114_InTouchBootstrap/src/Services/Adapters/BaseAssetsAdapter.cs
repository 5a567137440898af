/*
 * Resolves asset names against a root folder that each subclass supplies, and returns the file's
 * text or its JSON content as an object. A missing or unreadable file gives null from GetContent,
 * and the typed overload turns that null into default for T.
 */
namespace InTouch.Bootstrap.Services.Adapters;

using Newtonsoft.Json;
using System;
using System.IO;

public abstract class BaseAssetsAdapter : IAssetsAdapter
{
    protected abstract DirectoryInfo AssetsRoot { get; }

    public string GetContent(string assetName)
    {
        var assetPath = this.GetPath(assetName);

        if (!assetPath.Exists)
        {
            return null;
        }

        try
        {
            return File.ReadAllText(assetPath.FullName);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public T GetContent<T>(string assetName)
    {
        var rawContent = this.GetContent(assetName);

        return rawContent == null
            ? default
            : JsonConvert.DeserializeObject<T>(rawContent, Converter.Settings);
    }

    /// <summary>
    /// The name is joined to the root without any check, so the returned FileInfo can point at a
    /// file that does not exist.
    /// </summary>
    public FileInfo GetPath(string assetName) => new(Path.Combine(this.AssetsRoot.FullName, assetName));
}
