/*
 * Shared logic for setup executors: deciding from the registry whether a prerequisite still needs
 * installing, and translating an installer exit code into a prerequisite result. CanBeExecuted
 * dispatches on the manifest's validation type to one registry check and negates it, since each
 * check answers whether the software is already there. Version checks go through TryParseVersion.
 * An unparseable target or installed version counts as not installed, so the installer runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Domain;
using InTouch.FilesManagement.Services.Registry;
using InTouch.Workflows.Services.PreRequisites.Installer;
using InTouch.Logging;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites;

namespace InTouch.Workflows.Services.PreRequisites.SetupExecutors;

internal abstract class SetupExecutorBase: ISetupExecutor
{
    private readonly IRegistryManager _registryManager;
    public abstract SetupType Type { get; }
    public abstract Task<PreRequisiteResult> Execute(ManifestPreRequisiteFile prerequisite);

    protected SetupExecutorBase(IRegistryManager registryManager, ILogger logger)
    {
        Logger = logger;
        _registryManager = registryManager;
    }

    public ILogger Logger { get; }

    /// <summary>
    /// Returns true when the installer should run; an unknown validation type throws
    /// ArgumentOutOfRangeException instead of choosing a default.
    /// </summary>
    protected bool CanBeExecuted(ManifestPreRequisiteFile prerequisite)
    {
        return prerequisite.RegistryValidationType switch
        {
            RegistryValidationType.None => true, // can be installed
            RegistryValidationType.UninstallLookUpByDisplayName => !
                CheckOnUninstallRegistryIfAppIsAlreadyInstalled(prerequisite),
            RegistryValidationType.MinVersionValidationOnPath => !
                CheckOnRegistryIfMinimumVersionIsAlreadyInstalledByPathAndKey(prerequisite),
            RegistryValidationType.PathExists => !CheckIfPathExistsOnRegistry(prerequisite),
            _ => throw new ArgumentOutOfRangeException(
                nameof(prerequisite.RegistryValidationType),
                prerequisite.RegistryValidationType,
                "Registration Type Validation not supported")
        };
    }

    private bool CheckOnUninstallRegistryIfAppIsAlreadyInstalled(ManifestPreRequisiteFile prerequisite)
    {
        if (!TryParseVersion(prerequisite.RegistryKeyValue, out var targetVersion))
        {
            return false;
        }

        // Finds uninstall entries whose display name matches the prerequisite's Description and
        // reads RegistryKey from each; any one entry at or above the target version is enough.
        var installedVersions = _registryManager.FindAppOnUninstallRegistriesByDisplayNameAndReturnKeyValue(prerequisite.Description, prerequisite.RegistryKey);
        if (!installedVersions.Any())
        {
            return false;
        }

        return installedVersions.Any(iv => TryParseVersion(iv, out var installedVersion) && installedVersion >= targetVersion);
    }

    private bool CheckOnRegistryIfMinimumVersionIsAlreadyInstalledByPathAndKey(ManifestPreRequisiteFile prerequisite)
    {
        if (!TryParseVersion(prerequisite.RegistryKeyValue, out var targetVersion))
        {
            return false;
        }

        if (!TryParseVersion(_registryManager.GetKeyValueFromRegistry(prerequisite.RegistryPath, prerequisite.RegistryKey), out var installedVersion))
        {
            return false;
        }

        // Version comparison treats missing components as lower, so a target of 1.2 is met by an
        // installed 1.2.0.
        return installedVersion >= targetVersion;
    }

    private bool CheckIfPathExistsOnRegistry(ManifestPreRequisiteFile prerequisite)
    {
        return _registryManager.PathExistsOnRegistry(prerequisite.RegistryPath);
    }

    /// <summary>
    /// Accepts an optional leading v or V and a bare major number. For example, v12 becomes 12,
    /// which Version.TryParse rejects because it needs at least two parts, so the retry parses
    /// 12.0. Text containing dots that still fails to parse, such as 1.2.x, returns false.
    /// </summary>
    private static bool TryParseVersion(string version, out Version versionParsed)
    {
        versionParsed = null;

        if (string.IsNullOrWhiteSpace(version))
        {
            return false;
        }

        if (version.StartsWith("v", StringComparison.InvariantCultureIgnoreCase))
        {
            version = version.Substring(1);
        }

        if (Version.TryParse(version, out versionParsed))
        {
            return true;
        }

        var versionParts = version.Split('.');
        if (versionParts.Length != 1)
        {
            return false;
        }

        return Version.TryParse(versionParts[0] + ".0", out versionParsed);
    }

    protected virtual PreRequisiteResult GetPreRequisiteResultFromTaskExecutionResult(int exitCode,
        ManifestPreRequisiteFile prerequisiteDefinition)
    {
        // A null exit-code list counts as not containing the code.
        var isCompleted = prerequisiteDefinition.AcceptableExitCodes?.Contains(exitCode) ?? false;
        var isRequiresRestart = prerequisiteDefinition.RestartExitCodes?.Contains(exitCode) ?? false;

        // Acceptable codes are checked first, so a code listed in both lists yields InstalledTemp,
        // not RequiresRestart. For example, with acceptable [0] and restart [1], exit 1 gives
        // RequiresRestart and exit 2 gives Failed.
        if (isCompleted)
        {
            return PreRequisiteResult.InstalledTemp;
        }

        if (isRequiresRestart)
        {
            Logger.LogService($"{prerequisiteDefinition.FileName} installed with success but requires restart",
                GetType().Name);
            return PreRequisiteResult.RequiresRestart;
        }

        Logger.LogServiceWarn($"{prerequisiteDefinition.FileName} failed to install with args {prerequisiteDefinition.Args} and reported exit code {exitCode}", this.GetType().Name);
        return PreRequisiteResult.Failed;
    }
}
