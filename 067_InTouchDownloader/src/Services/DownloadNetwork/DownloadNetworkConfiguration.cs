/*
 * Holds the settings a download network shares: a progress batch size derived from the file count,
 * an operation context and a cache path. The app variant adds an app and an id, while the healing
 * variant fixes its context.
 */
using InTouch.DTO;

namespace InTouch.Downloader.Services.DownloadNetwork;

public abstract class DownloadNetworkConfiguration
{
    public int ProgressMessageBatchSize { get; }
    public OperationContext Context { get; }
    public string CachePath { get; }

    protected DownloadNetworkConfiguration(int numberOfFiles, OperationContext context, string cachePath)
    {
        // Five percent of the file count, rounded up: 250 files give 12.5, so 13; 1 file gives 1;
        // 0 files give 0.
        ProgressMessageBatchSize =  (int) Math.Ceiling(numberOfFiles * 5.0 / 100.0);
        Context = context;
        CachePath = cachePath;
    }
}

public class AppNetworkConfiguration : DownloadNetworkConfiguration
{
    public App App { get; }
    public Guid Id { get; }
    public AppNetworkConfiguration(int numberOfFiles, App app, OperationContext context, Guid id,
        string cachePath): base(numberOfFiles, context, cachePath)
    {
        App = app;
        Id = id;
    }
}

public class HealingNetworkConfiguration : DownloadNetworkConfiguration
{
    public HealingNetworkConfiguration(int numberOfFiles) : base(numberOfFiles, OperationContext.Healing, "")
    {}
}
