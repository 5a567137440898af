/*
 * S3 client tuning defaults: a 420-second timeout and three SDK error retries.
 */
namespace Files.Sdk.Services {
    public class LocalStorageClientConfigurations {
        public double TimeOutInSeconds { get; set; } = 420;
        public int MaxErrorRetry { get; set; } = 3;
    }
}
