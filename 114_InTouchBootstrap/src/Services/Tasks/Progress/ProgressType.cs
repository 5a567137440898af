/*
 * Units a progress value can be measured in, numbered 0 to 3.
 */
namespace InTouch.Bootstrap.Services.Tasks.Progress
{
    public enum ProgressType
    {
        Percent = 0,
        BytesReceived = 1,
        TimeInSeconds = 2,
        NumberOfFiles = 3
    }
}
