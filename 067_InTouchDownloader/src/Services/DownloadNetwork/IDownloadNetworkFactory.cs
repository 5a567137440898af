/*
 * Builds download networks for app runs (with reporting) and healing runs (without);
 * ReleaseNetwork hands a finished network back so its downloader is released.
 */
using InTouch.Downloader.Services.DownloadNetwork.Networks;

namespace InTouch.Downloader.Services.DownloadNetwork;

public interface IDownloadNetworkFactory
{
    IAppDownloadNetwork GenerateNetworkWithReportingFor(AppNetworkConfiguration configuration, CancellationToken cancellationToken);

    IHealingDownloadNetwork GenerateNetworkWithoutReportingFor(HealingNetworkConfiguration configuration, CancellationToken cancellationToken);

    void ReleaseNetwork(IDownloadNetwork network);
}
