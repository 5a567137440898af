/*
 * Opens each registry hive's root through the 64-bit view, so a 32-bit process is not redirected
 * to WOW6432Node. Every property read opens a new RegistryKey.
 */
using Microsoft.Win32;

namespace InTouch.Bootstrap.Services.Win32Registry
{
    internal class RegistryHives : IRegistryHives
    {
        public RegistryKey ClassesRootHive => RootFor(RegistryHive.ClassesRoot);
        public RegistryKey CurrentUserHive => RootFor(RegistryHive.CurrentUser);
        public RegistryKey LocalMachineHive => RootFor(RegistryHive.LocalMachine);
        public RegistryKey UsersHive => RootFor(RegistryHive.Users);
        public RegistryKey CurrentConfigHive => RootFor(RegistryHive.CurrentConfig);

        private RegistryKey RootFor(RegistryHive hive)
        {
            return RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
        }
    }
}
