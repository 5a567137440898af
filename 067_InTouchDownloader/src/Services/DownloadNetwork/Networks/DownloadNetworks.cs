/*
 * Wraps a dataflow pipeline handed in through the constructor for a single run: ExecuteFor posts
 * one download set, completes the entry block, drains boolean status flags until the status block
 * completes, then also waits for the reporting block. DownloadsResume locks the results collection
 * itself, so writers locking the same object cannot change it mid-count.
 */
using System.Threading.Tasks.Dataflow;
using InTouch.Downloader.Services.DownloadNetwork.Payloads;
using InTouch.Downloader.Strategies;
using Velnonor.Logging;

namespace InTouch.Downloader.Services.DownloadNetwork.Networks;

public interface IReleaseDownloader
{
    /// <summary>
    /// The downloader the network fetches with; released through the factory after the run.
    /// </summary>
    IFileDownloader Downloader { get; }
}

public interface IDownloadNetwork : IReleaseDownloader
{
}

public interface IAppDownloadNetwork : IDownloadNetwork<AppDownloadSet>
{
}

public interface IHealingDownloadNetwork : IDownloadNetwork<HealingDownloadSet>
{
}

/// <summary>
/// Runs one download set through the network built by the factory: the set goes in, and the run
/// succeeds when the status buffer completes with no file reported as failed.
/// </summary>
public abstract class DownloadNetwork<T> : IDownloadNetwork<T> where T : NetworkDownloadSet
{
    private readonly ITargetBlock<NetworkDownloadSet> _network;
    private readonly IDataflowBlock _downloadBlockWithReporting;
    private readonly IReceivableSourceBlock<bool> _status;
    private readonly ILogger _logger;
    private readonly ICollection<DownloadResult> _downloadsResume;

    public IFileDownloader Downloader { get; }

    protected DownloadNetwork(ITargetBlock<NetworkDownloadSet> network, IDataflowBlock downloadBlockWithReporting,
        IReceivableSourceBlock<bool> status, IFileDownloader downloader, ILogger logger,
        ICollection<DownloadResult> downloadsResume)
    {
        _network = network;
        _downloadBlockWithReporting = downloadBlockWithReporting;
        _status = status;
        Downloader = downloader;
        _logger = logger;
        _downloadsResume = downloadsResume;
    }

    /// <summary>
    /// Completed counts SuccessfulDownload entries, the total counts distinct file hashes, so a
    /// file with several results counts once in the total: results [Failed h1, Successful h1,
    /// Successful h2] give (2, 2).
    /// </summary>
    public (int CompletedDownloadsCount, int TotalFilesCount) DownloadsResume
    {
        get
        {
            lock (_downloadsResume)
            {
                return (_downloadsResume.Count(result => result is SuccessfulDownload),
                    _downloadsResume.Select(result => result.File.FileHash).Distinct().Count());
            }
        }
    }

    public async Task<bool> ExecuteFor(T downloadSet)
    {
        // A completed or declining target makes SendAsync return false; nothing is completed or
        // awaited then.
        if (!await _network.SendAsync(downloadSet))
        {
            return false;
        }

        // No more sets are accepted after this, so one network instance serves only one run.
        _network.Complete();

        var success = true;
        try
        {
            // OutputAvailableAsync waits for an item or for completion; TryReceive empties the
            // buffer, and one false fails the run: flags true, false, true give false.
            while (await _status.OutputAvailableAsync())
            {
                while (_status.TryReceive(out var fileOrBatchSucceeded))
                {
                    success &= fileOrBatchSucceeded;
                }
            }

            // Awaiting both completions surfaces a faulted block; only cancellation is caught
            // below, any other exception leaves ExecuteFor.
            await _status.Completion;
            await _downloadBlockWithReporting.Completion;
        }
        catch (OperationCanceledException)
        {
            // Cancellation anywhere in the wait is logged and reported as a failed run.
            _logger.Warn($"Download of {downloadSet.Files.Count} files was cancelled");
            return false;
        }

        return success;
    }
}

public class AppDownloadNetwork : DownloadNetwork<AppDownloadSet>, IAppDownloadNetwork
{
    public AppDownloadNetwork(ITargetBlock<NetworkDownloadSet> network, IDataflowBlock downloadBlockWithReporting,
        IReceivableSourceBlock<bool> status, IFileDownloader downloader, ILogger logger,
        ICollection<DownloadResult> downloadsResume)
        : base(network, downloadBlockWithReporting, status, downloader, logger, downloadsResume)
    {
    }
}

public class HealingDownloadNetwork : DownloadNetwork<HealingDownloadSet>, IHealingDownloadNetwork
{
    public HealingDownloadNetwork(ITargetBlock<NetworkDownloadSet> network, IDataflowBlock downloadBlockWithReporting,
        IReceivableSourceBlock<bool> status, IFileDownloader downloader, ILogger logger,
        ICollection<DownloadResult> downloadsResume)
        : base(network, downloadBlockWithReporting, status, downloader, logger, downloadsResume)
    {
    }
}
