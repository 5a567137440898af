using Microsoft.Win32;

namespace InTouch.FilesManagement.Services.Registry;

/// <summary>
/// What RegistryHives offers its callers.
/// </summary>
public interface IRegistryHives
{
    global::Microsoft.Win32.RegistryKey ClassesRootHive { get; }
    global::Microsoft.Win32.RegistryKey CurrentUserHive { get; }
    global::Microsoft.Win32.RegistryKey LocalMachineHive { get; }
    global::Microsoft.Win32.RegistryKey UsersHive { get; }
    global::Microsoft.Win32.RegistryKey CurrentConfigHive { get; }
}
