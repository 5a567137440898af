/*
 * Resolves a manifest from three sources in order: the local manifests repository folder, an
 * optional cache folder named by the query, and finally the data services client. A manifest found
 * in the cache folder or fetched from the client is written into the repository folder, so a later
 * request for the same app, version and channel is served locally. A stored file whose channel
 * differs from the requested one is deleted rather than returned. File errors are logged and
 * treated as a miss.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Hash;
using InTouch.Logging;
using InTouch.MediatR.Definitions;

namespace InTouch.DataServicesClient.MediatR.Queries;

public class GetManifestQueryHandler : IQueryHandler<GetManifestQuery, Manifest>
{
    private readonly IDataServicesClient _client;
    private readonly IFileSystemController _fileSystemController;
    private readonly ILogger _logger;
    private readonly DirectoryInfo _manifestsRepositoryFolder;
    /// <summary>
    /// Names files inside the repository folder. The cache lookup builds its own namer for the
    /// query's cache folder.
    /// </summary>
    private readonly ManifestFileNamer _manifestRepositoryFileNamer;
    private readonly IHashCalculator _hashCalculator;

    public GetManifestQueryHandler(IDataServicesClient client, IFileSystemController fileSystemController,
        ILogger logger, IHashCalculator hashCalculator, IProvideInTouchFolderContext inTouchFolderContextProvider)
    {
        _client = client;
        _fileSystemController = fileSystemController;
        _logger = logger;
        _hashCalculator = hashCalculator;
        _manifestsRepositoryFolder = inTouchFolderContextProvider.ManifestsRepositoryFolder;
        _manifestRepositoryFileNamer = new ManifestFileNamer(_hashCalculator, _manifestsRepositoryFolder);
    }

    public async Task<Manifest> Handle(GetManifestQuery query, CancellationToken cancellationToken)
    {
        // Each source returns null on a miss, so the client is called only when both file lookups
        // return null.
        var manifest = GetManifestFromStorage(query, _manifestRepositoryFileNamer) ?? GetManifestFromCache(query) ?? await GetManifestFromClient(query);
            
        return manifest;
    }
        
    private Manifest GetManifestFromCache(GetManifestQuery query)
    {
        if (!query.HasCache) return null;
        // Manifests in the cache are looked up under the manifests subfolder of the given cache
        // path.
        var cacheDirectory = new DirectoryInfo(Path.Combine(query.Cache, InTouchEnvironment.ManifestsSubfolderName));

        var manifestFileNamer = new ManifestFileNamer(_hashCalculator, cacheDirectory);
        
        var manifest = GetManifestFromStorage(query, manifestFileNamer);
        // Copies a cache hit into the repository folder. A null miss is ignored by
        // StoreManifestOnCache.
        StoreManifestOnCache(manifest);
        
        return manifest;
    }

    private Manifest GetManifestFromStorage(GetManifestQuery query, ManifestFileNamer manifestFileNamer)
    {
        // With no version there is no file name to compute, so a null or empty Version always
        // misses both folders and falls through to the client.
        if (string.IsNullOrEmpty(query.Version)) return null;
        
        try
        {
            var path = manifestFileNamer.GetPathToManifestInCache(query.App, query.Version, query.Channel);
            if (_fileSystemController.FileExists(path))
            {
                var manifestInCache = _fileSystemController.ReadAllTextEncodedFromFile<Manifest>(path);
                // A file under the hashed name can still hold another channel's manifest. Only a
                // channel that matches ignoring case is returned; otherwise the file is removed
                // and the lookup misses.
                if (string.Equals(manifestInCache.Channel, query.Channel, StringComparison.InvariantCultureIgnoreCase))
                {
                    _logger.LogService(
                        $"Manifest successfully loaded from cache for {query.App} {query.Version} in {query.Channel}",
                        nameof(GetManifestQuery));
                    return manifestInCache;
                }
                
                _logger.LogService($"Cached manifest was not valid, deleting it. It pointed to channel {manifestInCache.Channel} instead of {query.Channel}", nameof(GetManifestQuery));
                _fileSystemController.DeleteFile(path);
            }
        }
        catch (Exception ex)
        {
            _logger.LogServiceWarn(
                $"Unexpected error while trying to retrieve cached manifest from repository for {query.App} {query.Version} in {query.Channel}",
                nameof(GetManifestQuery), ex);
        }
        return null;
    }
    
    private async Task<Manifest> GetManifestFromClient(GetManifestQuery query)
    {
        var manifest = await _client.GetManifest(query.App, query.Version, query.Channel);
        StoreManifestOnCache(manifest);
        return manifest;
    }

    private void StoreManifestOnCache(Manifest manifest)
    {
        if (manifest is null) return;
        
        try
        {
            // The path is built from the manifest's own Name, FullVersionName and Channel. A later
            // query finds the file only if its app, version and channel produce the same hashed
            // name.
            var fullPath = _manifestRepositoryFileNamer.GetPathToManifestInCache(manifest.Name,
                manifest.FullVersionName, manifest.Channel);
            
            if(_fileSystemController.FileExists(fullPath))
            {
                var manifestInCache = _fileSystemController.ReadAllTextEncodedFromFile<Manifest>(fullPath);
                if (string.Equals(manifest.Channel, manifestInCache.Channel, StringComparison.InvariantCultureIgnoreCase))
                {
                    //If we already have it, we are done.
                    return;
                }
                // A stale entry for another channel is replaced by this manifest.
                _logger.LogService($"Cached manifest was not valid, deleting it. It pointed to channel {manifestInCache.Channel} instead of {manifest.Channel}", nameof(GetManifestQuery));
                _fileSystemController.DeleteFile(fullPath);
                StoreManifest(manifest, fullPath);
            }
            else
            {
                StoreManifest(manifest, fullPath);
            }
        }
        catch (Exception ex)
        {
            _logger.LogServiceWarn($"Unexpected error while trying to store manifest in cache for {manifest.Name} {manifest.FullVersionName} in {manifest.Channel}", nameof(GetManifestQuery), ex);
        }
    }
    
    private void StoreManifest(Manifest manifest, string path)
    {
        // Creates the repository folder on first use, since the path was computed inside it.
        _fileSystemController.EnsureFolderExistsAndCreate(_manifestsRepositoryFolder);
        _fileSystemController.WriteAllTextEncodedToFile(path, manifest);
            
        _logger.LogService($"Manifest successfully stored in cache for {manifest.Name} {manifest.FullVersionName} in {manifest.Channel}", nameof(GetManifestQuery));
    }
}
