/*
 * Downloads the files and fonts an installation manifest needs and records them locally. It first
 * sends the manifest's distinct files through a download network from the factory and registers
 * them as legacy files when the download succeeds. Any failure is turned into a thrown exception.
 * The network is released and its timing reported on every path. Fonts are then downloaded and
 * registered with their on-disk sizes, and finally the dependencies, plugins, prerequisites and
 * fonts are linked to the version.
 */
using InTouch.Conventions;
using InTouch.Conventions.Extensions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Downloader.Services.DownloadNetwork;
using InTouch.Downloader.Services.DownloadNetwork.Networks;
using InTouch.Domain;
using InTouch.DTO;
using InTouch.MediatR.Definitions;
using InTouch.Metrics;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Sqlite.Repositories.Files;
using InTouch.Workflows.Services.Fonts;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class DownloadFilesFromManifestCommandHandler : TestableAsyncRequestHandler<DownloadFilesFromManifest>
{
    private readonly IDownloadNetworkFactory _factory;
    private readonly IFilesRepository _filesRepository;
    private readonly IApplicationRepository _applicationRepository;
    private readonly IServiceMetrics _serviceMetrics;
    private readonly IFontsDownloader _fontsDownloader;

    public DownloadFilesFromManifestCommandHandler(
        IDownloadNetworkFactory factory,
        IFilesRepository filesRepository,
        IApplicationRepository applicationRepository,
        IServiceMetrics serviceMetrics,
        IFontsDownloader fontsDownloader)
    {
        _factory = factory;
        _filesRepository = filesRepository;
        _applicationRepository = applicationRepository;
        _serviceMetrics = serviceMetrics;
        _fontsDownloader = fontsDownloader;
    }

    protected override async Task Handle(DownloadFilesFromManifest command, CancellationToken cancellationToken)
    {
        var applicationFiles = RetrieveApplicationFiles(command);

        // With no files, no network is created or released, but fonts and version linking still
        // run.
        if (applicationFiles.Any())
        {
            var network = GenerateDownloadNetwork(command, cancellationToken, applicationFiles);

            await ExecuteNetworkAndDownloadFiles(command, applicationFiles, network);
        }

        // A null font list becomes empty so both the font step and the linking receive a usable
        // list.
        var fonts = (command.Manifest.Fonts ?? Array.Empty<Font>()).ToList();
        await DownloadFontsAsync(command, cancellationToken, fonts);

        // Reached only when the file download succeeded, because a failed file download throws out
        // of Handle first.
        await _applicationRepository.LinkFilesToVersion(command.Manifest.Name, command.Manifest.FullVersionName,
            command.Manifest.Dependencies.ToList(), command.Manifest.Plugins.ToList(),
            command.Manifest.PreRequisites.ToList(), fonts);
    }

    private async Task DownloadFontsAsync(DownloadFilesFromManifest command, CancellationToken cancellationToken, IReadOnlyCollection<Font> fonts)
    {
        if (fonts.Any() == false)
        {
            return;
        }
        
        // Fonts go into the shared files repository folder, using the payload's cache setting.
        await _fontsDownloader.DownloadAsync(fonts, InTouchEnvironment.FilesRepositoryFolder.FullName, command.Payload.Cache, cancellationToken);

        var fontFiles = fonts
            .SelectMany(font => font.Faces.Select(face =>
            {
                // The size is read back from the file stored under the face hash, and
                // FileInfo.Length throws FileNotFoundException if no file exists there.
                var downloadedFile = new FileInfo(InTouchEnvironment.FilePathAtRepository(face.Hash));
                var fileV2 = new FileV2
                {
                    Hash = face.Hash,
                    Size = downloadedFile.Length,
                    ContextId = fonts.First().FileContextId
                };
                return fileV2;
            }))
            .ToList();
        
        await _filesRepository.RegisterFiles(fontFiles);
    }

    private static List<ManifestFile> RetrieveApplicationFiles(DownloadFilesFromManifest command)
    {
        // The list is built once, so the count passed to the network and the files downloaded and
        // registered come from the same list.
        return command.Manifest.DistinctFiles.ToList();
    }

    private IAppDownloadNetwork GenerateDownloadNetwork(DownloadFilesFromManifest command, CancellationToken cancellationToken, IReadOnlyCollection<ManifestFile> allFiles)
    {
        var app = new App
        {
            Name = command.Manifest.Name,
            FullVersion = command.Manifest.FullVersionName,
            Channel = command.Manifest.Channel,
            CommercialVersion = command.Manifest.CommercialVersion,
            SalesForceProductVersion = command.Manifest.SalesForceProductVersion,
            Related = command.Manifest.RelatedApps.Select(ra => new BasicAppInfo(ra.Name, ra.FullVersionName())).ToArray()
        };

        // The factory receives the file total, the payload context, id and cache, and an App that
        // also lists the related apps by name and full version.
        var configuration = new AppNetworkConfiguration(allFiles.Count, app, command.Payload.Context, command.Payload.Id, command.Payload.Cache);
        return _factory.GenerateNetworkWithReportingFor(configuration, cancellationToken);
    }

    private async Task ExecuteNetworkAndDownloadFiles(DownloadFilesFromManifest command, IReadOnlyCollection<ManifestFile> allFiles, IAppDownloadNetwork network)
    {
        // This stays null when the network just returns false, so the exception thrown afterwards
        // then has no inner exception.
        Exception? lastException = null;
        var sw = new System.Diagnostics.Stopwatch();

        try
        {
            var configuration = new AppDownloadSet(new App(command.Manifest.Name,
                    command.Manifest.FullVersionName,
                    command.Manifest.Channel,
                    command.Manifest.CommercialVersion,
                    command.Manifest.SalesForceProductVersion,
                    command.Manifest.Type),
                allFiles);

            // Timing runs from here until the finally block, so it includes legacy-file
            // registration on success.
            sw.Start();
            var downloaded = await network.ExecuteFor(configuration);

            // A false result falls through to the failure exception below, the same as a thrown
            // error.
            if (downloaded)
            {
                var listFiles = allFiles
                    .Select(f => new InTouch.Domain.File { Hash = f.FileHash, Size = f.FileSize })
                    .ToList();

                await _filesRepository.RegisterLegacyFiles(listFiles);

                // The finally block still runs after this return, so the network is released and
                // the metric is reported.
                return;
            }
        }
        catch (Exception e)
        {
            // This also catches failures from RegisterLegacyFiles, which are reported as an
            // unfinished download.
            lastException = e;
        }
        finally
        {
            sw.Stop();
            _factory.ReleaseNetwork(network);

            LogNetworkExecutionMetric(command.Payload, sw, network);
        }

        // Awaiting the faulted task throws the DataMisalignedException to the caller and wraps any
        // captured exception.
        await Task.FromException(new DataMisalignedException($"Could not finish all downloads with success for {command.Manifest.Name}' in version '{command.Manifest.FullVersionName}'", lastException));
    }

    private void  LogNetworkExecutionMetric(WorkflowPayload payload, System.Diagnostics.Stopwatch sw, IAppDownloadNetwork network)
    {
        // The network's DownloadsResume value is reported together with the elapsed time after
        // both success and failure.
        _serviceMetrics.ReportNetworkPerformance(payload, payload.Id, network.DownloadsResume, sw);
    }
}
