/*
 * Fetches manifests for a set of requested apps, optionally pulls in their related apps' manifests
 * recursively, and re-caches each one under the channel it is meant for.
 * GetAndCacheManifestsForAppsAndDependenciesOf first loads every requested manifest, then expands
 * related apps, and only once the list is complete calls SaveAsTargetChannelManifest on each
 * entry. Each entry pairs a manifest with a target channel, and related apps take the target
 * channel of the app that lists them. Cache paths come from a ManifestFileNamer rooted at the
 * manifests repository folder.
 */
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Hash;
using InTouch.MediatR.Definitions;

namespace InTouch.SetupContentFileDownloader;

internal class ManifestRetriever
{
    private readonly IQueryHandler<GetManifestQuery, Manifest> _getManifestQueryHandler;
    private readonly IDataServicesClient _dataServiceClient;
    private readonly IFileSystemController _fileSystemController;

    private readonly ManifestFileNamer _namer;

    public ManifestRetriever(
        IQueryHandler<GetManifestQuery, Manifest> getManifestQueryHandler,
        IDataServicesClient dataServiceClient,
        IHashCalculator hashCalculator,
        IProvideInTouchFolderContext valvirelFileContextProvider,
        IFileSystemController fileSystemController)
    {
        _getManifestQueryHandler = getManifestQueryHandler;
        _dataServiceClient = dataServiceClient;
        _fileSystemController = fileSystemController;

        // The hash calculator is only handed to the namer and not kept in a field.
        _namer = new ManifestFileNamer(hashCalculator, valvirelFileContextProvider.ManifestsRepositoryFolder);
    }

    public IReadOnlyCollection<Manifest> GetAndCacheManifestsForAppsAndDependenciesOf(
        IReadOnlyCollection<AppToLoad> appsToLoad, bool includeRelatedApps, string cachePath)
    {
        // The target channel can differ from the channel the manifest was fetched from.
        var manifestsData = new List<(Manifest manifest, string targetChannel)>();
        foreach (var appToLoad in appsToLoad)
        {
            // Blocks on the query task, and cachePath is passed to the query unchanged.
            var manifest = _getManifestQueryHandler.Handle(
                    new GetManifestQuery(appToLoad.App, appToLoad.Version, appToLoad.Channel, cachePath),
                    CancellationToken.None)
                .Result;
            // A missing requested app stops the whole call before anything is cached.
            if (manifest is null)
            {
                throw new NullReferenceException($"Requested application {appToLoad.App} does not exist for version {appToLoad.Version} on the {appToLoad.Channel} channel.");
            }
            manifestsData.Add((manifest, appToLoad.TargetChannel));
        }

        if (includeRelatedApps)
        {
            // Iterates a copy because LoadRelatedAppManifestsInto appends to manifestsData, and
            // changing a List while enumerating it throws.
            foreach (var manifestData in manifestsData.ToList())
            {
                if (manifestData.manifest.RelatedApps.Any())
                {
                    LoadRelatedAppManifestsInto(manifestsData, manifestData, cachePath);
                }
            }
        }

        // Runs after related apps are added, so their manifests are re-cached too.
        foreach (var manifestData in manifestsData)
        {
            SaveAsTargetChannelManifest(manifestData.manifest, manifestData.targetChannel);
        }

        return manifestsData
            .Select(md => md.manifest)
            .ToList();
    }

    private void SaveAsTargetChannelManifest(Manifest manifest, string targetChannel)
    {
        // Case-insensitive, so "beta" against target "BETA" returns without touching any file.
        if (manifest.Channel.Equals(targetChannel, StringComparison.InvariantCultureIgnoreCase))
        {
            return;
        }

        var pathToTargetChannelManifest = _namer.GetPathToManifestInCache(
            manifest.Name, manifest.FullVersionName, targetChannel);

        // An existing target-channel file is kept and not overwritten.
        if (!_fileSystemController.FileExists(pathToTargetChannelManifest))
        {
            var oldChannel = manifest.Channel;
            // The channel is switched only for the write and then restored, so the returned
            // manifest still reports the channel it was fetched from.
            manifest.Channel = targetChannel;
            _fileSystemController.WriteAllTextEncodedToFile(pathToTargetChannelManifest, manifest);
            manifest.Channel = oldChannel;
        }

        var pathToManifestContainingItsChannel = _namer.GetPathToManifestInCache(
            manifest.Name, manifest.FullVersionName, manifest.Channel);
            
        // For a manifest fetched from "beta" with target "stable", the file is written under the
        // stable path and then the beta-path copy is deleted, leaving one cached copy.
        if (_fileSystemController.FileExists(pathToTargetChannelManifest))
        {
            _fileSystemController.DeleteFile(pathToManifestContainingItsChannel);
        }
    }

    private void LoadRelatedAppManifestsInto(
        ICollection<(Manifest manifest, string targetChannel)> manifestsData,
        (Manifest manifest, string targetChannel) rootManifestData,
        string cachePath)
    {
        foreach (var relatedApp in rootManifestData.manifest.RelatedApps)
        {
            // Skips a related app already listed with the same name, full version, channel and
            // target channel, which stops the recursion from loading an app again once a matching
            // manifest is in the list.
            if (manifestsData.Any(md =>
                    md.manifest.Name == relatedApp.Name &&
                    md.manifest.FullVersionName == relatedApp.FullVersionName() &&
                    md.manifest.Channel.Equals(relatedApp.Channel, StringComparison.InvariantCultureIgnoreCase) &&
                    md.targetChannel.Equals(rootManifestData.targetChannel, StringComparison.InvariantCultureIgnoreCase)))
            {
                continue;
            }

            var relatedAppManifest = _getManifestQueryHandler.Handle(
                    new GetManifestQuery(
                        relatedApp.Name, relatedApp.FullVersionName(), relatedApp.Channel, cachePath),
                    CancellationToken.None)
                .Result;
            // The related app inherits the root's target channel, not its own.
            var relatedAppManifestData = (relatedAppManifest, rootManifestData.targetChannel);
            manifestsData.Add(relatedAppManifestData);
            // Depth-first: a related app's own related apps are added before the next sibling is
            // handled.
            LoadRelatedAppManifestsInto(manifestsData, relatedAppManifestData, cachePath);
        }
    }
}
