/*
 * Builds the on-disk path for a stored manifest by hashing a name made from the app, version and
 * channel, then placing the hash inside the given folder.
 */
using System.IO;
using System.Text;
using InTouch.FilesManagement.Services.Hash;

namespace InTouch.DataServicesClient.MediatR.Queries;

public class ManifestFileNamer
{
    private readonly DirectoryInfo _manifestsCacheFolder;
    private readonly IHashCalculator _hashCalculator;

    public ManifestFileNamer(IHashCalculator hashCalculator, DirectoryInfo manifestsCacheFolder)
    {
        _hashCalculator = hashCalculator;
        _manifestsCacheFolder = manifestsCacheFolder;
    }

    public string GetPathToManifestInCache(string app, string version, string channel)
    {
        // App and channel are lowercased, but version is used as given, so "1.0" and "1.0.0" name
        // different files.
        var fileNameToBeHashed = $"{app.ToLower()}__{version}__{channel.ToLower()}.json";
        
        var hashableContent = Encoding.ASCII.GetBytes(fileNameToBeHashed);

        var fileName = _hashCalculator.ShaHashEncoded(hashableContent);
            
        return Path.Combine(_manifestsCacheFolder.FullName, fileName);
    }
}
