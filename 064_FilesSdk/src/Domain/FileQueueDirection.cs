/*
 * Tells which QueueFile subclass a queued file is: download, upload or cache copy.
 */
namespace Files.Sdk.Domain
{
    public enum FileQueueDirection
    {
        Download,
        Upload,
        Cache
    }
}
