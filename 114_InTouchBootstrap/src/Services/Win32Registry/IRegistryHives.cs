/*
 * Exposes five root Windows registry hives as RegistryKey properties for internal registry code.
 */
using Microsoft.Win32;

namespace InTouch.Bootstrap.Services.Win32Registry;

internal interface IRegistryHives
{
    RegistryKey ClassesRootHive { get; }

    RegistryKey CurrentUserHive { get; }

    RegistryKey LocalMachineHive { get; }

    RegistryKey UsersHive { get; }

    RegistryKey CurrentConfigHive { get; }
}
