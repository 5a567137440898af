/*
 * Restores missing repository files in two passes when healing is enabled in settings: first
 * legacy manifest files through a dedicated healing download network, then current files through
 * the files downloader, grouped by context. The legacy pass builds a network sized to the file
 * count and runs it over a download set. Once the network is built, it is always released and its
 * timing and resume data are reported as network performance for the command's payload. Errors
 * inside the legacy network run are logged rather than thrown, so the second pass still follows;
 * errors in the second pass reach the caller.
 */
using System.Diagnostics;
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Downloader.Services.DownloadNetwork;
using InTouch.Downloader.Services.DownloadNetwork.Networks;
using InTouch.Metrics;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Sqlite.Repositories.Settings;
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Files;
using static InTouch.Workflows.StateMachine.Generated.HealingStates;
using Velnonor.Logging;
using InTouch.Logging;

namespace InTouch.Workflows.MediatR.CommandHandlers.Healing;

public class HealRepositoryCommandHandler : TestableAsyncRequestHandler<HealRepository>
{
    private readonly ISettingsRepository _settingsRepository;
    private readonly IHealingRepository _healingRepository;
    private readonly IDownloadNetworkFactory _downloadNetworkFactory;
    private readonly ILogger _logger;
    private readonly IServiceMetrics _serviceMetrics;
    private readonly IFilesDownloader _filesDownloader;

    public HealRepositoryCommandHandler(
        ISettingsRepository settingsRepository,
        IHealingRepository healingRepository,
        IDownloadNetworkFactory downloadNetworkFactory,
        ILogger logger,
        IServiceMetrics serviceMetrics,
        IFilesDownloader filesDownloader)
    {
        _settingsRepository = settingsRepository;
        _healingRepository = healingRepository;
        _downloadNetworkFactory = downloadNetworkFactory;
        _logger = logger;
        _serviceMetrics = serviceMetrics;
        _filesDownloader = filesDownloader;
    }

    protected override async Task Handle(HealRepository command, CancellationToken cancellationToken)
    {
        // A disabled setting skips both passes, so no network is built and no metric is reported.
        if (!_settingsRepository.HealRepositoryEnabled) { return; }
        await HealLegacyFilesRepository(command, cancellationToken);
        await HealFilesRepository(cancellationToken);
    }

    private async Task HealLegacyFilesRepository(HealRepository command, CancellationToken cancellationToken)
    {
        var repositoryFiles = _healingRepository.GetLegacyRepositoryFiles();
        await HealRepositoryFiles(command.Payload, repositoryFiles, cancellationToken);
    }

    private async Task HealFilesRepository(CancellationToken cancellationToken)
    {
        var filesByContext = _healingRepository.GetRepositoryFiles();
        // Files are grouped by context so each context gets one download call carrying all its
        // hashes; e.g. three files in context A and one in context B give two calls, with three
        // hashes and one hash.
        foreach (var group in filesByContext.GroupBy(f => f.ContextId))
        {
            var contextId = group.Key;
            var hashes = group.Select(f => f.Hash).ToList();
            await _filesDownloader.DownloadAsync(hashes, contextId, InTouchEnvironment.FilesRepositoryFolder.FullName, "", cancellationToken);
        }
    }

    private async Task HealRepositoryFiles(WorkflowPayload payload, IReadOnlyCollection<ManifestFile> repositoryFiles, CancellationToken cancellationToken)
    {
        // An empty legacy list returns before any network exists, so nothing is released and no
        // metric is reported.
        if (!repositoryFiles.Any()) { return; }

        var healingNetwork = GenerateHealingDownloadNetwork(repositoryFiles, cancellationToken);
        Stopwatch sw = new();

        try
        {
            var healingSet = new HealingDownloadSet(repositoryFiles);

            sw.Start();
            // A successful run returns here, yet the finally block still runs, so the network is
            // released and the metric is logged on success too.
            if (await healingNetwork.ExecuteFor(healingSet)) { return; }

            _logger.LogServiceWarn("Healing network finished without success", nameof(HealRepository));
        }
        catch (Exception ex)
        {
            _logger.LogServiceError("Healing network failed unexpectedly", nameof(HealRepository), ex);
        }
        finally
        {
            sw.Stop();
            // The metric below is read from this same network instance after it has been handed
            // back to the factory.
            _downloadNetworkFactory.ReleaseNetwork(healingNetwork);
            LogNetworkExecutionMetric(payload, sw, healingNetwork);
        }
    }
    private IHealingDownloadNetwork GenerateHealingDownloadNetwork(IReadOnlyCollection<ManifestFile> repositoryFiles, CancellationToken cancellationToken)
    {
        // The configuration carries only the number of files to heal.
        var healingNetworkConfiguration = new HealingNetworkConfiguration(repositoryFiles.Count);
        return _downloadNetworkFactory.GenerateNetworkWithoutReportingFor(healingNetworkConfiguration, cancellationToken);
    }

    private void LogNetworkExecutionMetric(WorkflowPayload payload, Stopwatch sw, IHealingDownloadNetwork network)
    {
        _serviceMetrics.ReportNetworkPerformance(payload, payload.Id, network.DownloadsResume, sw);
    }
}
