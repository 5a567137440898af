namespace Files.Sdk.Domain
{
    /// <summary>
    /// The name a file is stored under: its content hash, its local file name, or a given name.
    /// </summary>
    public enum UploadFileNameStrategy
    {
        Hash,
        Original,
        Override
    }
}
