using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Hash;
using static System.Runtime.InteropServices.VarEnum;

namespace InTouch.FilesManagement.Services.ShortCut;

/// <summary>
/// What ShortcutManager offers its callers.
/// </summary>
public interface IShortcutManager
{
    void CreateShortcut(string app, string name, string description, string destinationPath, string targetPath, string args);
    string GetShortCutTargetPath(string shortCutFullPath);
    void DeleteShortcutIfItExists(string name, string destinationPath);
    string Rename(string lnkPath, string oldName, string newName);
    void Retarget(string lnkPath, string newTarget);
}
