namespace Files.Sdk.Flow.Streams
{
    /// <summary>
    /// Why an operation or one of its files failed, as published on OperationFailure.
    /// </summary>
    public enum FailureType
    {
        System,
        Canceled,
        OperationAlreadyExists,
        OperationNotFound,
        OperationInvalid,
        UnableToLoadFileDetails,
        UnableToDownloadFile,
        UnableToStoreFile,
        EraseInvalidFile,
        CopyFileFromCache,
        FileNotFound,
        Upload
    }
}
