/*
 * Builds and removes an app's version folder, and removes the app's installation entry whether
 * that is a link or a real directory. CreateNewVersionFolder copies files stored by hash in the
 * repository to their relative paths. When a file is missing, it calls RemoveVersionFolder to take
 * away what was already copied. Removal failures are logged and returned as false, while copy and
 * directory errors in CreateNewVersionFolder are not caught.
 */
using InTouch.Conventions;
using Velnonor.Logging;

namespace InTouch.SymlinksManagement.Services;

public class VersionFolderManager(ILogger logger) : IVersionFolderManager
{
    /// <summary>
    /// Copies each file, stored under its hash in the repository, to its place in the version
    /// folder; false (and the folder removed) when a file is missing.
    /// </summary>
    public bool CreateNewVersionFolder(string app, string version, IReadOnlyCollection<(string FileHash, string RelativePath)> files)
    {
        var versionFolder = InTouchEnvironment.AppVersionRepositoryFolder(app, version);
        Directory.CreateDirectory(versionFolder);
        foreach (var (hash, relativePath) in files)
        {
            // The current repository layout is tried first, and the legacy path only when no file
            // exists there.
            var stored = InTouchEnvironment.FilePathAtRepository(hash);
            if (!File.Exists(stored))
                stored = InTouchEnvironment.LegacyFilePathAtRepository(hash);
            if (!File.Exists(stored))
            {
                logger.Error($"File {relativePath} ({hash}) of {app} {version} is not in the repository");
                // This deletes the files copied on earlier iterations too; false is returned
                // whether or not the removal succeeds.
                RemoveVersionFolder(app, version);
                return false;
            }

            // Leading separators are trimmed because Path.Combine drops the folder when the second
            // part is rooted: "\bin\a.dll" would otherwise point at the drive root.
            var destination = Path.Combine(versionFolder, relativePath.TrimStart('\\', '/'));
            Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
            // Overwriting lets a rerun reuse leftover files, and for repeated relative paths the
            // last entry wins.
            File.Copy(stored, destination, overwrite: true);
        }

        return true;
    }

    public bool RemoveVersionFolder(string app, string version)
    {
        var versionFolder = InTouchEnvironment.AppVersionRepositoryFolder(app, version);
        try
        {
            // A folder that is already absent counts as removed.
            if (Directory.Exists(versionFolder))
                Directory.Delete(versionFolder, true);
            return true;
        }
        catch (Exception e)
        {
            logger.Error($"Could not remove {versionFolder}", e);
            return false;
        }
    }

    /// <summary>
    /// Removes the app's link under Program Files, not the folder it points at.
    /// </summary>
    public bool RemoveLinkedFolder(string app)
    {
        var link = new DirectoryInfo(InTouchEnvironment.AppInstallationFolder(app));
        try
        {
            if (link.Exists)
            {
                // A null LinkTarget marks a real directory, which is deleted with its contents; a
                // link is deleted on its own, leaving its target intact.
                if (link.LinkTarget is null)
                    link.Delete(true);
                else
                    link.Delete();
            }
            return true;
        }
        catch (Exception e)
        {
            logger.Error($"Could not remove {link.FullName}", e);
            return false;
        }
    }
}
