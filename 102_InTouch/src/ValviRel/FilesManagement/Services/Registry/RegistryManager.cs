/*
 * Writes and removes the HKEY_LOCAL_MACHINE registry entries of an installed application: its App
 * Paths entry, its file-extension associations with their programmatic identifiers, and its
 * Uninstall entry. It also registers fonts and looks up installed apps by their Uninstall display
 * name. App Paths, Uninstall and font writes go through static helpers, and each helper call opens
 * the 64-bit view of HKLM anew. File associations and ProgID removal go through the injected hive
 * abstraction instead. Each application key is purged before values are written, so a second
 * registration replaces the earlier one instead of merging with it.
 */
namespace InTouch.FilesManagement.Services.Registry
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Velnonor.Logging;
    using InTouch.Conventions;
    using InTouch.DataServicesClient.DTOs.Manifests;
    using Microsoft.Win32;
    using Logging;

    internal class RegistryManager : IRegistryManager
    {
        private readonly IRegistryHives _registryHives;
        private readonly ILogger _logger;
        /// <summary>
        /// A sentinel name: AddSubKey turns it into the empty value name, which is the key's
        /// default value.
        /// </summary>
        private const string _defaultSubKey = "(Default)";
        /// <summary>
        /// Each font is one string value under this key, mapping the font name to its content.
        /// </summary>
        private const string _fontsRegistryRootPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";

        /// <summary>
        /// Runs App Paths, then file associations, then Uninstall. Any exception from a helper
        /// propagates, so the log line is written only when all three steps complete.
        /// </summary>
        public void RegisterApplication(RegistrySetup registrySetup)
        {
            RegisterInAppPaths(registrySetup.Exe);
            RegisterFileAssociations(
                registrySetup.Name,
                registrySetup.Version,
                registrySetup.FileAssociations);
            RegisterForUninstall(
                registrySetup.Name,
                registrySetup.Version,
                registrySetup.Exe,
                registrySetup.AboutUrl,
                registrySetup.Publisher,
                registrySetup.UninstallCommand);
            
            _logger.LogService("Updated registry", nameof(RegistryManager)); 
        }

        /// <summary>
        /// The ProgIDs to delete come from flattening the extensions of every association into one
        /// sequence. Each ProgID is rebuilt from the app name and the extension.
        /// </summary>
        public void UnRegisterApplication(RegistryRemoval registryRemoval)
        {
            UnRegisterInAppPaths(registryRemoval.Exe.Name);
            UnRegisterProgIds(registryRemoval.Name, registryRemoval.FileAssociations.SelectMany(fileExt => fileExt.Extensions));
            UnRegisterUninstall(registryRemoval.Name);
            
            _logger.LogService("Purged registry", nameof(RegistryManager)); 
        }

        /// <summary>
        /// Returns null when the key or the value is absent. The value is converted with ToString,
        /// so a DWORD comes back as decimal text.
        /// </summary>
        public string? GetKeyValueFromRegistry(string registryPath, string subKeyName)
        {
            using var localMachineKey64Bits = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var registryKey = localMachineKey64Bits.OpenSubKey(registryPath, RegistryKeyPermissionCheck.ReadSubTree);
            return registryKey?.GetValue(subKeyName)?.ToString();
        }

        /// <summary>
        /// Treats the path either as a key or as a key followed by a value name. For
        /// "SOFTWARE\Foo\Bar", if the key Bar does not exist, it checks whether SOFTWARE\Foo has a
        /// value named Bar.
        /// </summary>
        public bool PathExistsOnRegistry(string registryPath)
        {
            using var localMachineKey64Bits = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var registryKey = localMachineKey64Bits.OpenSubKey(registryPath, RegistryKeyPermissionCheck.ReadSubTree);
            if (registryKey is not null)
                return true;
            
            var keyPath = registryPath.LastIndexOf("\\", System.StringComparison.Ordinal);

            // With no backslash, the whole path is taken as a value name directly on the HKLM
            // root.
            if (keyPath == -1)
                return localMachineKey64Bits.GetValueNames().Contains(registryPath);

            var originalPath = registryPath.Substring(0, keyPath);
            // +1 to not consider the \ at the end
            var keyToCheck = registryPath.Substring(keyPath + 1, registryPath.Length - keyPath - 1);
            using var openedSubKey = localMachineKey64Bits.OpenSubKey(originalPath, RegistryKeyPermissionCheck.ReadSubTree);
            return openedSubKey is not null && openedSubKey.GetValueNames().Contains(keyToCheck);
        }
        
        /// <summary>
        /// Returns list of Install Location of applications on Registry.
        /// <para> tagdescription: For more information about where is searching at the Windows Registry go to:
        /// https://learn.microsoft.com/en-us/windows/win32/msi/uninstall-registry-key </para>
        /// </summary>
        public IReadOnlyCollection<string> FindAppOnUninstallRegistriesByDisplayNameAndReturnKeyValue(string appDisplayName, string subKeyName)
        {
            // Native App from 64 bit Registry.
            using var localMachineKey64Bits = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // The 64-bit view is searched first, and the 32-bit view only when that finds nothing,
            // so one result never mixes entries from both views.
            var appsOnUninstallRegistry = FindAppOnUninstallRegistriesByDisplayNameAndReturnKeyValue(localMachineKey64Bits, appDisplayName, subKeyName);
            
            if (appsOnUninstallRegistry.Any()) 
                return appsOnUninstallRegistry;
            
            // Native App from 32 bit Registry when it runs on 64 bit OS
            using var localMachineKey32Bits = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            appsOnUninstallRegistry = FindAppOnUninstallRegistriesByDisplayNameAndReturnKeyValue(localMachineKey32Bits, appDisplayName, subKeyName);
            return appsOnUninstallRegistry;
        }
        
        public void RegisterFont(string fontName, string contentFontName)
        {
            // The fonts key is assumed to exist, because AddSubKey opens it without creating it.
            AddSubKey(_fontsRegistryRootPath, fontName, contentFontName, RegistryValueKind.String);
        }

        /// <summary>
        /// Matches display names by case-insensitive prefix, so "Foo" matches "foo Bar 2". Only
        /// non-blank values of the requested name are collected. If the Uninstall root is missing,
        /// the result is an empty list.
        /// </summary>
        private List<string> FindAppOnUninstallRegistriesByDisplayNameAndReturnKeyValue(RegistryKey root, string appDisplayName, string subKeyName) 
        {
            List<string> result = new List<string>();
            using var localMachineUninstallKeys = root.OpenSubKey(InTouchRegistryConfigurations.UninstallRoot, RegistryKeyPermissionCheck.ReadSubTree);
            if (localMachineUninstallKeys is null) 
                return result;

            foreach (string subkeyName in localMachineUninstallKeys.GetSubKeyNames())
            {
                // OpenSubKey returns null when the subkey cannot be found, for example when it was
                // removed after the names were listed.
                using var appStorageRegistryKey = localMachineUninstallKeys.OpenSubKey(subkeyName, RegistryKeyPermissionCheck.ReadSubTree);
                // Some keys at Uninstall root doesn't have any kind of subkeys that we should need to find Apps.
                if (appStorageRegistryKey is null) 
                    continue;

                // The DisplayName, written at the Registry, name of App.
                const string displayNameAttribute = "DisplayName";
                
                var appDisplayNameOnRegistry = appStorageRegistryKey.GetValue(displayNameAttribute) as string;
                
                if (!string.IsNullOrWhiteSpace(appDisplayNameOnRegistry) &&
                    appDisplayNameOnRegistry.StartsWith(appDisplayName, System.StringComparison.InvariantCultureIgnoreCase)) 
                {
                    var subkeyValue = appStorageRegistryKey.GetValue(subKeyName) as string;

                    if (!string.IsNullOrWhiteSpace(subkeyValue))
                        result.Add(subkeyValue);
                }
                appStorageRegistryKey.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns a list of installed apps with a specific display name.
        /// <para> tagdescription: For more information about where is searching at the Windows Registry go to:
    /// https://learn.microsoft.com/en-us/windows/win32/msi/uninstall-registry-key </para>
        /// </summary>
        /// <param name="appsToLookFor"> List of Apps installed on the machine that will compare. DisplayName at Registry in <see cref="InTouchRegistryConfigurations.UninstallRoot"/>. </param>
        public IReadOnlyCollection<string> LookForAppsOnUninstallRegistryByDisplayName(IReadOnlyCollection<string> appsToLookFor)
        {
            // Unlike the prefix search above, this uses exact case-insensitive equality and reads
            // only the 64-bit view. The result is not deduplicated: a name is added once for every
            // Uninstall entry it matches.
            var result = new List<string>();

            using var localMachineKey64Bits = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var localMachineUninstallKeys = localMachineKey64Bits.OpenSubKey(InTouchRegistryConfigurations.UninstallRoot, RegistryKeyPermissionCheck.ReadSubTree);
            if (localMachineUninstallKeys is null) 
                return result;

            foreach (string subkeyName in localMachineUninstallKeys.GetSubKeyNames())
            {
                using var appStorageRegistryKey = localMachineUninstallKeys.OpenSubKey(subkeyName, RegistryKeyPermissionCheck.ReadSubTree);

                // Some keys at Uninstall root doesn't have any kind of subkeys that we should need to find Apps.
                if (appStorageRegistryKey is null)
                    continue;
                
                // The DisplayName, written at the Registry, name of App.
                const string displayNameAttribute = "DisplayName";
                
                var appDisplayNameOnRegistry = appStorageRegistryKey.GetValue(displayNameAttribute) as string;

                if (!string.IsNullOrWhiteSpace(appDisplayNameOnRegistry))
                {
                    // Check if exist any match between appsToLookFor and Registry DisplayName.
                    var appsFound = appsToLookFor.Where(app => appDisplayNameOnRegistry.Equals(app, System.StringComparison.InvariantCultureIgnoreCase));
                    result.AddRange(appsFound);
                }
                appStorageRegistryKey.Close();
            }
            return result;
        }

        public RegistryManager(IRegistryHives registryHives, ILogger logger)
        {
            _registryHives = registryHives;
            _logger = logger;
        }

        private static void RegisterInAppPaths(FileSystemInfo exe)
        {
            var key = InTouchRegistryConfigurations.AppPaths(exe.Name);
            // The App Paths key for the exe name is wiped and recreated, and its default value is
            // set to the exe's full path.
            EnsureAndPurgeKey(key);
            AddSubKey(key, _defaultSubKey, exe.FullName);
        }

        private static void UnRegisterInAppPaths(string app)
        {
            var key = InTouchRegistryConfigurations.AppPaths(app);
            DeleteKey(key);
        }

        /// <summary>
        /// The associations are flattened into one item per extension. For example, an association
        /// with Exe "a.exe" and the extensions .x and .y yields two items that share a.exe. The exe
        /// and icon paths are resolved against the app's versioned repository folder.
        /// </summary>
        private void RegisterFileAssociations(string app, string version,
            IEnumerable<FileAssociation> fileAssociations)
        {
            var appPath = InTouchEnvironment.AppVersionRepositoryFolder(app, version);

            fileAssociations
                .SelectMany(association => association.Extensions
                    .Select(fileExt => (association.Exe, fileExt.Icon, fileExt.Extension, fileExt.Description)))
                .Select(fileExt => (app, appPath, fileExt))
                .ToList()
                .ForEach(association =>
                {
                    // The hive and its SOFTWARE\Classes key are opened and disposed again for each
                    // extension.
                    using var localMachine = _registryHives.LocalMachineHive;
                    using var classes = localMachine.Open("SOFTWARE", "Classes");

                    var progId = RegisterAssociationProgrammaticIdentifier(
                        classes,
                        association);

                    RegisterAssociationExtension(
                        classes,
                        association.fileExt.Extension,
                        progId);
                });
        }

        /// <summary>
        /// The ProgID is plain concatenation: the app "Viewer" and the extension ".abc" give
        /// "Viewer.abc". Registration and removal must both use this to build matching names.
        /// </summary>
        private static System.Func<string, string, string> ProgrammaticIdentifier => (app, extension) => $"{app}{extension}";

        /// <summary>
        /// Purges the ProgID key and rebuilds it: the default value is the exe path, then
        /// DefaultIcon, FriendlyTypeName and shell\open\command are written. Returns the ProgID so
        /// the extension key can point to it.
        /// </summary>
        private static string RegisterAssociationProgrammaticIdentifier(
            RegistryKey classes,
            (string app, string appPath, (string exe, string icon, string extension, string description) fileExt) association)
        {
            var (app, appPath, (exe , icon, extension, description)) = association;
            var exePath = Path.Combine(appPath, exe);
            var iconPath = Path.Combine(appPath, icon);
            var programmaticIdentifier = ProgrammaticIdentifier(app, extension);

            using (var localProgIdKey = classes.Open(programmaticIdentifier))
            {
                localProgIdKey.Purge();

                localProgIdKey.WriteDefault(exePath);
                using (var defaultIconKey = localProgIdKey.Open("DefaultIcon"))
                {
                    defaultIconKey.WriteDefault(iconPath);
                }

                localProgIdKey.Write("FriendlyTypeName", description);

                using (var commandKey = localProgIdKey.Open("shell", "open", "command"))
                {
                    // The full exe path goes into the command line, quoted, with "%1" quoted
                    // so that paths containing spaces pass as one argument.
                    var commandLine = "\"" + exePath + "\" \"%1\"";
                    commandKey.WriteDefault(commandLine);
                }
            }

            return programmaticIdentifier;
        }

        /// <summary>
        /// Purges the extension key, sets its default value to the ProgID, and lists the ProgID
        /// under OpenWithProgIds as an empty string value.
        /// </summary>
        private static void RegisterAssociationExtension(RegistryKey classes, string extension,
            string programmaticIdentifier)
        {
            using (var localExtensionKey = classes.Open(extension))
            {
                localExtensionKey.Purge();

                localExtensionKey.WriteDefault(programmaticIdentifier);

                using (var openWithKey = localExtensionKey.Open("OpenWithProgIds"))
                {
                    openWithKey.Write(programmaticIdentifier, string.Empty);
                }
            }
        }

        private void UnRegisterProgIds(string app, IEnumerable<FileExtension> fileExtensions)
        {
            fileExtensions
                .ToList()
                .ForEach(fileExt =>
                {
                    // Unlike registration, which writes through LocalMachine SOFTWARE\Classes,
                    // deletion goes through the ClassesRoot hive, opened again for each extension.
                    using var localClassesRootKey = this._registryHives.ClassesRootHive;

                    localClassesRootKey.Delete(ProgrammaticIdentifier(app, fileExt.Extension));
                });
        }

        /// <summary>
        /// The Uninstall key is purged and refilled. InstallLocation and DisplayIcon both receive
        /// the exe's full path, not its folder.
        /// </summary>
        private static void RegisterForUninstall(string app, string version, FileSystemInfo exe,
            string aboutUrl, string publisher, string uninstallCommand)
        {
            var uninstallKey = InTouchRegistryConfigurations.Uninstall(app);
            
            EnsureAndPurgeKey(uninstallKey);
            
            AddSubKey(uninstallKey, "URLInfoAbout", aboutUrl);
            AddSubKey(uninstallKey, "Publisher", publisher);
            AddSubKey(uninstallKey, "InstallLocation", exe.FullName);
            AddSubKey(uninstallKey, "DisplayName", app);
            AddSubKey(uninstallKey, "DisplayVersion", version);
            AddSubKey(uninstallKey, "DisplayIcon", exe.FullName);
            // NoModify and NoRepair are written as DWORD 1.
            AddSubKey(uninstallKey, "NoModify", 1, RegistryValueKind.DWord);
            AddSubKey(uninstallKey, "NoRepair", 1, RegistryValueKind.DWord);
            
            // With a null or empty command, no UninstallString value is written at all.
            if (string.IsNullOrEmpty(uninstallCommand))
                return;
            
            AddSubKey(uninstallKey, "UninstallString", uninstallCommand);
        }

        private static void UnRegisterUninstall(string app)
        {
            var key = InTouchRegistryConfigurations.Uninstall(app);
            DeleteKey(key);
        }

        /// <summary>
        /// Passing false to DeleteSubKeyTree means a missing key is not an error. The key is then
        /// created empty, and a null result from CreateSubKey is raised as a
        /// NullReferenceException.
        /// </summary>
        private static void EnsureAndPurgeKey(string key)
        {
            using var registryBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            registryBase.DeleteSubKeyTree(key, false);

            using var registryKey = registryBase.CreateSubKey(key);
            if (registryKey is null) throw new System.NullReferenceException($"Could not create registry key {key} in HKEY_LOCAL_MACHINE");
            registryKey.Close();
            registryBase.Close();
        }

        /// <summary>
        /// The key must already exist because it is opened writable, not created, so the callers
        /// here run EnsureAndPurgeKey first. The value kind defaults to String.
        /// </summary>
        private static void AddSubKey(string key, string subKey, object value,
            RegistryValueKind keyKind = RegistryValueKind.String)
        {
            using var registryBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using var registryKey = registryBase.OpenSubKey(key, true);
            if (registryKey is null) throw new System.NullReferenceException($"Could not access registry key {key} in HKEY_LOCAL_MACHINE for adding subKey {subKey} value");

            // keep value to default string.empty if default
            var usedSubKey = subKey == _defaultSubKey ? string.Empty : subKey;
            // Values passed for DWord, such as 1, are stored as 32-bit integers.
            registryKey.SetValue(usedSubKey, value, keyKind);
            registryKey.Close();
            registryBase.Close();
        }

        private static void DeleteKey(string key)
        {
            using var registryBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // Removes the key and everything under it, and does nothing if the key is absent.
            registryBase.DeleteSubKeyTree(key, false);
            registryBase.Close();
        }
    }
}
