/*
 * Download strategy for the AWS CloudFront host type; it only names that host type and hands its
 * dependencies to the base strategy, which builds the downloader and its handler chain.
 */
using Velnonor.Logging;
using InTouch.DataServicesClient.Client;
using InTouch.DataServicesClient.DTOs.Downloads;
using InTouch.Downloader.Configurations;
using InTouch.Downloader.Handlers;
using InTouch.Logging;
using HttpClient = System.Net.Http.HttpClient;

namespace InTouch.Downloader.Strategies.CloudFront;

public class AWSCloudFrontFileDownloadStrategy : BaseDownloadStrategy
{
    protected override DownloadHostType DownloadHostType => DownloadHostType.AWSCloudFront;

    public AWSCloudFrontFileDownloadStrategy(ILogger logger, IProvideDownloaderConfigurations configurations,
        IDataServicesClient dataServices)
        : base(logger, configurations, dataServices)
    {
    }
}
