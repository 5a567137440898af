using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using Microsoft.Win32;

namespace InTouch.FilesManagement.Services.Registry;

/// <summary>
/// What RegistryManager offers its callers.
/// </summary>
public interface IRegistryManager
{
    void RegisterApplication(RegistrySetup registrySetup);
    void UnRegisterApplication(RegistryRemoval registryRemoval);
    string? GetKeyValueFromRegistry(string registryPath, string subKeyName);
    bool PathExistsOnRegistry(string registryPath);
    IReadOnlyCollection<string> FindAppOnUninstallRegistriesByDisplayNameAndReturnKeyValue(string appDisplayName, string subKeyName);
    void RegisterFont(string fontName, string contentFontName);
    IReadOnlyCollection<string> LookForAppsOnUninstallRegistryByDisplayName(IReadOnlyCollection<string> appsToLookFor);
}
