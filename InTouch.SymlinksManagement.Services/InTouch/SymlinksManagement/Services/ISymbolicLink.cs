namespace InTouch.SymlinksManagement.Services;

/// <summary>
/// Folder links: an app's folder under Program Files points at its staged version folder.
/// </summary>
public interface ISymbolicLink
{
    void SoftLink(string linkPath, string targetPath, bool asAdministrator = false);

    void UpdateSymbolicLink(string linkPath, string targetPath, bool asAdministrator = false);

    string GetRealPath(string path);
}
