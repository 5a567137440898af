using System.Diagnostics;
using Semver;

namespace InTouch.Conventions;

public static class VersionParser
{
    /// <summary>
    /// An app runs from its version folder (…\Applications\app\version\app.exe), so the folder
    /// name is its version; otherwise the product version of the file is taken.
    /// </summary>
    public static string GetVersionFromAppPathOrFileInfo(string path = null)
    {
        path ??= Environment.ProcessPath;
        if (string.IsNullOrEmpty(path))
            return null;

        var folder = Path.GetFileName(Path.GetDirectoryName(Path.GetFullPath(path)));
        if (SemVersion.TryParse(folder, SemVersionStyles.Any, out _))
            return folder;

        return System.IO.File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).ProductVersion : null;
    }
}
