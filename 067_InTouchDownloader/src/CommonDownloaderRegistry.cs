/*
 * Registers the downloader's configuration provider, network factory, file downloader factory and
 * file download strategy with the StructureMap container, each with a transient lifecycle rather
 * than a shared instance.
 */
using InTouch.Downloader.Configurations;
using InTouch.Downloader.Services.DownloadNetwork;
using InTouch.Downloader.Services.Downloader;
using InTouch.Downloader.Strategies;
using InTouch.Downloader.Strategies.CloudFront;
using StructureMap;

namespace InTouch.Downloader;

public class CommonDownloaderRegistry : Registry
{
    public CommonDownloaderRegistry()
    {
        For<IProvideDownloaderConfigurations>().Use<DownloaderConfigurations>().Transient();
        For<IDownloadNetworkFactory>().Use<DownloadNetworkFactory>().Transient();
        For<IFileDownloaderFactory>().Use<FileDownloaderFactory>().Transient();
        // The CloudFront strategy is the only download strategy mapped here.
        For<IFileDownloadStrategy>().Use<AWSCloudFrontFileDownloadStrategy>().Transient();
    }
}
