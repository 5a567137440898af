namespace Flow.Reactive.Streams
{
    /// <summary>
    /// Anything that travels through the flow: commands, events and persisted states.
    /// </summary>
    public interface IStreamData
    {
    }

    /// <summary>
    /// A declared stream: the data type it carries and whether the nanos of other modules may read
    /// it.
    /// </summary>
    public interface IStream
    {
        System.Type DataType { get; }
        bool Public { get; }
    }
}
