/*
 * Adds extension helpers on RegistryKey for opening or creating subkeys, writing plain and
 * expandable string values, emptying a key, and deleting a subtree.
 */
using System;
using System.IO;
using System.Linq;
using RegistryKey = Microsoft.Win32.RegistryKey;

namespace InTouch.FilesManagement.Services.Registry;

internal static class RegistryExtensions
{
    /// <summary>
    /// Path.Combine joins the parts with backslashes, so ("Software", "App") opens "Software\App".
    /// When OpenSubKey returns null, the key is created instead, so callers always get a writable
    /// key.
    /// </summary>
    public static RegistryKey Open(this RegistryKey source, params string[] subKeys)
        => source.OpenSubKey(Path.Combine(subKeys), Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree)
           ?? source.CreateSubKey(Path.Combine(subKeys), Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
        
    public static void Write(this RegistryKey source, string key, string value)
        => source.SetValue(key, value, Microsoft.Win32.RegistryValueKind.String);
        
    public static void WriteDefault(this RegistryKey source, string value)
        => source.Write(string.Empty, value);
        
    /// <summary>
    /// The combined path is wrapped in quotes and stored as ExpandString, so "%ProgramFiles%" and
    /// "App\app.exe" give "\"%ProgramFiles%\App\app.exe\"", expanded on read.
    /// </summary>
    public static void WriteExpanded(this RegistryKey source, string key, string expander, string value)
        => source.SetValue(key, $"\"{Path.Combine(expander, value)}\"", Microsoft.Win32.RegistryValueKind.ExpandString);
        
    public static void WriteExpandedDefault(this RegistryKey source, string expander, string value)
        => source.WriteExpanded(string.Empty, expander, value);

    /// <summary>
    /// Removes every subkey and every value directly under the key but keeps the key itself. The
    /// names are gathered into one list first, tagged by kind, so each entry is dispatched to the
    /// matching delete call.
    /// </summary>
    public static void Purge(this RegistryKey source)
        => source.GetSubKeyNames()
            .Select(subKey => (RegistryChild.Subkey, subKey)).Concat(source.GetValueNames().Select(value => (RegistryChild.Value, value)))
            .ToList()
            .ForEach(delete =>
            {
                var (child, name) = delete;
                switch (child)
                {
                    case RegistryChild.Subkey:
                        Action subKeyDelete = () => source.Delete(name);
                        subKeyDelete();
                        break;
                    case RegistryChild.Value:
                        Action valueDelete = () => source.DeleteValue(name);
                        valueDelete();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        
    /// <summary>
    /// Both calls pass false, so a missing subkey raises no exception.
    /// </summary>
    public static void Delete(this RegistryKey source, string subKey)
    {
        source.DeleteSubKeyTree(subKey, false);
        source.DeleteSubKey(subKey, false);
    }

    private enum RegistryChild
    {
        Subkey,
        Value
    }
}
