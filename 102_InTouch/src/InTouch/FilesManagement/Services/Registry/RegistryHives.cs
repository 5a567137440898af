/*
 * Opens the root key of each standard registry hive in the 64-bit registry view. Each property
 * read calls OpenBaseKey again and returns a new RegistryKey.
 */
using Microsoft.Win32;

namespace InTouch.FilesManagement.Services.Registry;

internal class RegistryHives : IRegistryHives
{
    public global::Microsoft.Win32.RegistryKey ClassesRootHive => RootFor(RegistryHive.ClassesRoot);
    public global::Microsoft.Win32.RegistryKey CurrentUserHive => RootFor(RegistryHive.CurrentUser);
    public global::Microsoft.Win32.RegistryKey LocalMachineHive => RootFor(RegistryHive.LocalMachine);
    public global::Microsoft.Win32.RegistryKey UsersHive => RootFor(RegistryHive.Users);
    public global::Microsoft.Win32.RegistryKey CurrentConfigHive => RootFor(RegistryHive.CurrentConfig);
    
    /// <summary>
    /// Fixing RegistryView.Registry64 makes every hive use the 64-bit view instead of the default
    /// view of the running process.
    /// </summary>
    private global::Microsoft.Win32.RegistryKey RootFor(RegistryHive hive)
        => global::Microsoft.Win32.RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
}
