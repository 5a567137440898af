using System.Diagnostics;
using InTouch.Conventions;
using Velnonor.Logging;

namespace InTouch.SymlinksManagement.Services;

public class SymbolicLink(IProvideInTouchFolderContext folderContext, ILogger logger) : ISymbolicLink
{
    /// <summary>
    /// Creates linkPath as a link to the targetPath folder. On Windows a link needs the
    /// create-symbolic-link privilege, so with asAdministrator it is made by an elevated mklink.
    /// </summary>
    public void SoftLink(string linkPath, string targetPath, bool asAdministrator = false)
    {
        logger.Info($"Linking {linkPath} to {targetPath} (repository {folderContext.RepositoryFolder.FullName})");
        if (asAdministrator && OperatingSystem.IsWindows())
        {
            using var mklink = Process.Start(new ProcessStartInfo("cmd.exe", $"/c mklink /D \"{linkPath}\" \"{targetPath}\"")
            {
                Verb = "runas",
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Hidden
            });
            mklink?.WaitForExit();
            if (mklink is null || mklink.ExitCode != 0)
                throw new IOException($"Could not link {linkPath} to {targetPath}");
            return;
        }

        Directory.CreateSymbolicLink(linkPath, targetPath);
    }

    /// <summary>
    /// Points linkPath at targetPath, replacing whatever link or folder stands there.
    /// </summary>
    public void UpdateSymbolicLink(string linkPath, string targetPath, bool asAdministrator = false)
    {
        var link = new DirectoryInfo(linkPath);
        if (link.Exists)
        {
            if (link.LinkTarget is null)
                link.Delete(true);
            else
                link.Delete();
        }

        SoftLink(linkPath, targetPath, asAdministrator);
    }

    /// <summary>
    /// The folder or file a path finally leads to, following links.
    /// </summary>
    public string GetRealPath(string path)
    {
        if (!Directory.Exists(path) && !File.Exists(path))
            throw new IOException("Path not found");

        FileSystemInfo info = Directory.Exists(path) ? new DirectoryInfo(path) : new FileInfo(path);
        return info.ResolveLinkTarget(returnFinalTarget: true)?.FullName ?? info.FullName;
    }
}
