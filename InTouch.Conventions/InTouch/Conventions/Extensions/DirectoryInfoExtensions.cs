namespace InTouch.Conventions.Extensions;

public static class DirectoryInfoExtensions
{
    /// <summary>
    /// Creates the folder (and its parents) when missing; returns it for chaining.
    /// </summary>
    public static DirectoryInfo EnsureExists(this DirectoryInfo directory)
    {
        if (!directory.Exists)
            directory.Create();
        return directory;
    }
}
