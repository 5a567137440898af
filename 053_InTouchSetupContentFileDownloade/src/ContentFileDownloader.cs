/*
 * Runs the whole download in three steps. It bootstraps a container rooted at the output
 * directory, then fetches and caches manifests for the requested apps and, if asked, their related
 * apps. Next, each distinct manifest file is downloaded once through FileRetriever and the
 * download command handler. Last, the font faces are grouped by file context and fetched through
 * the Files SDK into the repository files folder. The output directory becomes the container's
 * folder root, while the cache directory is passed to every retrieval step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Hash;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Files;
using InTouch.Workflows.StateMachine.Generated.InstallationStates;
using StructureMap;

namespace InTouch.SetupContentFileDownloader
{
    public static class ContentFileDownloader
    {
        public static async Task Download(IReadOnlyCollection<AppToLoad> appsToLoad, bool includeRelatedApps, string cacheDirPath, string outputDirPath)
        {
            var container = Bootstrapper.StartUp(outputDirPath);
            await RunCommand(container, appsToLoad, includeRelatedApps, cacheDirPath);
        }

        private static async Task RunCommand(IContainer container, IReadOnlyCollection<AppToLoad> appsToLoad, bool includeRelatedApps, string cachePath)
        {
            Console.WriteLine("Downloading manifests:");

            var inTouchFolderContext = container.GetInstance<IProvideInTouchFolderContext>();
            var manifestRetriever = new ManifestRetriever(
                container.GetInstance<IQueryHandler<GetManifestQuery, Manifest>>(),
                container.GetInstance<IDataServicesClient>(),
                container.GetInstance<IHashCalculator>(),
                inTouchFolderContext,
                container.GetInstance<IFileSystemController>());

            var allAppManifests = manifestRetriever.GetAndCacheManifestsForAppsAndDependenciesOf(appsToLoad, includeRelatedApps, cachePath);

            foreach (var m in allAppManifests)
                Console.WriteLine($"\tcaptured manifest for {m.Name} | {m.FullVersionName} | {m.Channel}");

            // Files shared between manifests are deduplicated by hash, keeping the first entry
            // seen. For example, three manifests listing the same hash yield one download.
            var uniqueFilesToDownload = allAppManifests
                .SelectMany(m => m.Files)
                .GroupBy(f => f.FileHash)
                .Select(f => f.First())
                .ToList();
            Console.WriteLine($"manifests downloaded.... downloading {uniqueFilesToDownload.Count} files.");
            // FileRetriever throws ArgumentException on an empty list, so a run whose manifests
            // hold no files stops here before any fonts are fetched.
            var filesDownloader = new FileRetriever(container.GetInstance<ICommandHandler<DownloadFilesFromManifest>>());
            await filesDownloader.Download(uniqueFilesToDownload, cachePath);

            // Flattens every font face into (file context, hash) pairs, groups the pairs by
            // context and removes duplicate hashes within each group. Each context then gets one
            // SDK call with its distinct hashes.
            var fontsToDownloadByContext = allAppManifests.SelectMany(m =>
                m.Fonts.Select(font =>  font.Faces.Select(face => (font.FileContextId, face.Hash)))
                .SelectMany(face => face))
                .GroupBy(f => f.FileContextId)
                .Select(f => (f.Key, f.Select(x => x.Hash).Distinct().ToList()))
                .ToList();

            var filesSdkDownloader = container.GetInstance<IFilesDownloader>();
            foreach (var (context, hashes) in fontsToDownloadByContext)
            {
                await filesSdkDownloader.DownloadAsync(hashes, context, inTouchFolderContext.FilesRepositoryFolder.FullName, cachePath, default);
            }
        }
    }
}
