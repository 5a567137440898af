/*
 * HTTP downloader that resolves each remote file name against a CloudFront base address, leaving
 * fetching, status checks and logging to the base class.
 */
using Velnonor.Logging;
using InTouch.Downloader.Configurations;
using InTouch.Logging;

namespace InTouch.Downloader.Strategies.CloudFront;

internal class AWSCloudFrontFileDownloader : HttpFileDownloader
{
    private string CloudFrontContainerAddress { get; }

    public AWSCloudFrontFileDownloader(HttpClient client,
        string cloudFrontContainerAddress,
        IProvideDownloaderConfigurations configurations,
        ILogger logger) : base(client, configurations, logger)
    {
        CloudFrontContainerAddress = cloudFrontContainerAddress;
    }
    protected override Uri CreateUriToFile(string remoteFileName)
    {
        // The name is escaped as a single data segment, so a slash or space in it becomes %2F or
        // %20 instead of acting as a path separator.
        return new Uri(new Uri(CloudFrontContainerAddress), Uri.EscapeDataString(remoteFileName));
    }
}
