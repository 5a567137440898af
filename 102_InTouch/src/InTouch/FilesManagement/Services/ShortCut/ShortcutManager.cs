/*
 * Creates, reads, renames, retargets and deletes Windows .lnk shortcuts through the shell link COM
 * object. Shortcuts are loaded and saved through IPersistFile, and file existence and deletion go
 * through the injected file system controller. On creation the shortcut also gets an AppUserModel
 * ID equal to the app string and a toast activator CLSID derived from that string by the hash
 * calculator. Destination paths are built from a folder and a name with ".lnk" appended.
 */
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Hash;
using static System.Runtime.InteropServices.VarEnum;

namespace InTouch.FilesManagement.Services.ShortCut;

internal class ShortcutManager : IShortcutManager
{
    private readonly IFileSystemController _fileSystemController;
    private readonly IHashCalculator _hashCalculator;

    public void CreateShortcut(string app, string name, string description, string destinationPath, string targetPath, string args)
    {
        var fullPath = ShortcutDestinationFullPath(name, destinationPath);
        // An existing shortcut at the destination is left untouched, so this method never updates
        // its target, arguments or IDs.
        if (_fileSystemController.FileExists(fullPath))
        {
            return;
        }
            
        var targetFi = new FileInfo(targetPath);
        var link = (ShellHelpers.IShellLink) new ShellHelpers.ShellLink();
            
        //Setting properties
        link.SetDescription(description);
        link.SetPath(targetFi.FullName);
        // For a target whose Directory is null, such as a drive root, the working directory is set
        // to null.
        link.SetWorkingDirectory(targetFi.Directory?.FullName);

        if (!string.IsNullOrWhiteSpace(args))
        {
            link.SetArguments(args);
        }
            
        //Setting up identification
        var store = (ShellHelpers.IPropertyStore) link;
        var helper = new ShellHelpers.PropVariantHelper();
        // The app string becomes the AppUserModel ID stored in the link's property store.
        helper.SetValue(app);
            
        var appUserModelIdKey = ShellHelpers.PROPERTYKEY.AppUserModel_ID;
        var appUserModelIdValue = helper.Propvariant;
        store.SetValue(ref appUserModelIdKey, ref appUserModelIdValue);
            
        // The CLSID comes from the hash calculator applied to the app string and is written as the
        // toast activator CLSID.
        var helper2 = new ShellHelpers.PropVariantHelper { VarType = VT_CLSID };
        var guid = _hashCalculator.ShaGuidFromWord(app);
        helper2.SetValue(guid);
            
        appUserModelIdKey = ShellHelpers.PROPERTYKEY.AppUserModel_ToastActivatorCLSID;
        appUserModelIdValue = helper2.Propvariant;
        store.SetValue(ref appUserModelIdKey, ref appUserModelIdValue);
            
        //Save the shortcut finally
        Save(link, fullPath);
    }

    public string GetShortCutTargetPath(string shortCutFullPath)
    {
        var link = Load(shortCutFullPath);

        // The buffer holds 260 characters, and its capacity is passed to GetPath as the largest
        // length that can be returned.
        var retrieval = new StringBuilder(260);
            
        // The find-data output is discarded and the flags are 0.
        link.GetPath(retrieval, retrieval.Capacity, out _, 0);

        return retrieval.ToString();
    }

    public void DeleteShortcutIfItExists(string name, string destinationPath)
    {
        var fullPath = ShortcutDestinationFullPath(name, destinationPath);
        if (_fileSystemController.FileExists(fullPath))
        {
            _fileSystemController.DeleteFile(fullPath);
        }
    }

    public string Rename(string lnkPath, string oldName, string newName)
    {
        // Replace changes every occurrence of oldName in the file name only; the folders stay as
        // they are.
        var newLnkPath = Path.Combine(Path.GetDirectoryName(lnkPath) ?? string.Empty,
            Path.GetFileName(lnkPath).Replace(oldName, newName));
        // File.Move throws when a file already exists at the new path.
        File.Move(lnkPath, newLnkPath);
        return newLnkPath;
    }

    /// <summary>
    /// Loading the existing file first keeps its other properties. Only the target path changes
    /// before the link is saved over the same file.
    /// </summary>
    public void Retarget(string lnkPath, string newTarget)
    {
        var link = Load(lnkPath);
        link.SetPath(newTarget);
        Save(link, lnkPath);
    }

    public ShortcutManager(IFileSystemController fileSystemController, IHashCalculator hashCalculator)
    {
        _fileSystemController = fileSystemController;
        _hashCalculator = hashCalculator;
    }

    private ShellHelpers.IShellLink Load(string lnkPath)
    {
        var link = new ShellHelpers.ShellLink();
        ((IPersistFile) link).Load(lnkPath, 0);
        return (ShellHelpers.IShellLink) link;
    }

    private void Save(ShellHelpers.IShellLink link, string path)
    {
        ((IPersistFile) link).Save(path, false);
    }
        
    /// <summary>
    /// A name of "App" and a folder of "C:\Links" give "C:\Links\App.lnk".
    /// </summary>
    private static string ShortcutDestinationFullPath(string name, string destinationPath) 
        => Path.Combine(destinationPath, name + ".lnk");
}
