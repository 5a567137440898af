namespace InTouch.Downloader.Configurations;

/// <summary>
/// A timeout carried by one request; the retry handler applies it to each attempt, since the
/// download clients themselves never time out.
/// </summary>
public static class HttpRequestTimeoutExtensions
{
    private static readonly HttpRequestOptionsKey<TimeSpan> TimeoutKey = new("InTouch.Downloader.Timeout");

    public static HttpRequestMessage SetTimeout(this HttpRequestMessage request, TimeSpan timeout)
    {
        request.Options.Set(TimeoutKey, timeout);
        return request;
    }

    public static TimeSpan? GetTimeout(this HttpRequestMessage request) =>
        request.Options.TryGetValue(TimeoutKey, out var timeout) ? timeout : null;
}
