namespace Files.Sdk.Flow.Streams
{
    /// <summary>
    /// How an operation ended, as published on OperationTerminated.
    /// </summary>
    public enum TerminatedStatus
    {
        Success,
        Failure,
        Canceled
    }
}
