/*
 * CDN client settings with defaults of a 600-second timeout and three error retries.
 */
namespace Files.Sdk.Services
{
    internal class LocalCdnClientConfigurations
    {
        public double TimeOutInSeconds { get; set; } = 600;
        public int MaxErrorRetry { get; set; } = 3;
    }
}
