namespace Flow.Reactive.Streams.Middleware
{
    /// <summary>
    /// Sees every command, event and new state before it reaches the nanos, and returns the data
    /// to pass on. Every IMiddleware registered in the container is applied.
    /// </summary>
    public interface IMiddleware
    {
        TStreamData Intercept<TStreamData>(TStreamData data) where TStreamData : IStreamData;
    }
}
