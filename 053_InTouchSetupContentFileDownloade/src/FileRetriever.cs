/*
 * Downloads a batch of manifest files by wrapping them in a placeholder manifest. It then sends
 * one DownloadFilesFromManifest command through the injected handler, with the cache path carried
 * in the workflow payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.StateMachine.Generated.InstallationStates;

namespace InTouch.SetupContentFileDownloader
{
    internal class FileRetriever
    {
        private readonly ICommandHandler<DownloadFilesFromManifest> _downloadCommandHandler;

        public FileRetriever(ICommandHandler<DownloadFilesFromManifest> downloadCommandHandler)
        {
            _downloadCommandHandler = downloadCommandHandler;
        }

        public async Task Download(List<ManifestFile> filesToDownload, string cachePath)
        {
            // A null or empty list is rejected with ArgumentException before any command is sent.
            if (filesToDownload == null || !filesToDownload.Any())
            {
                throw new ArgumentException("A list of files to download must be supplied.", nameof(filesToDownload));
            }

            var cancellationTokenSource = new CancellationTokenSource();

            // The files go in as the manifest's Dependencies, under a fixed Stable channel and a
            // placeholder name, because the command's payload is built around a manifest rather
            // than a bare file list.
            var placeholderManifest = new Manifest
            {
                Channel = "Stable",
                Name = "PlaceholderApp",
                Dependencies = filesToDownload
            };

            await _downloadCommandHandler.Handle(new DownloadFilesFromManifest(new WorkflowPayload(placeholderManifest, OperationContext.Install, Guid.NewGuid(), cachePath, cancellationTokenSource, true)), cancellationTokenSource.Token);
        }
    }
}
