namespace InTouch.Bootstrap.Services.PrerequisiteChecks;

/// <summary>
/// Verify checksum of a given file path.
/// </summary>
public interface IVerifyChecksums
{
    /// <summary>
    /// The calculated checksum is returned even when it does not match, so it can be logged.
    /// </summary>
    bool IsValidFile(string filePath, string expectedChecksum, out string calculatedChecksum);
}
