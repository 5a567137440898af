namespace Files.Sdk.Flow.Streams.Internal
{
    /// <summary>
    /// State of an operation in the operations table. A new operation is running; the nanos call
    /// that one state Running, Processing and InProgress, so the three names share one value.
    /// </summary>
    internal enum OperationStatus
    {
        Running,
        Processing = Running,
        InProgress = Running,
        Successful,
        Faulted,
        Canceled
    }
}
