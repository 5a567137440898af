using System.Globalization;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.FilesManagement.Services.Registry;
using InTouch.Workflows.Services.PreRequisites.Installer;
using Velnonor.Logging;

namespace InTouch.Workflows.Services.PreRequisites.SetupExecutors;

/// <summary>
/// Runs an installer executable from the repository with the manifest's arguments.
/// </summary>
internal class ExeSetupExecutor : SetupExecutor
{
    public override SetupType Type => SetupType.Exe;

    public ExeSetupExecutor(ILogger logger, ISetupProcessRunner setupProcessRunner, IRegistryManager registryManager)
        : base(logger, setupProcessRunner, registryManager)
    {
    }

    protected override string ArgsFor(ManifestPreRequisiteFile definition, CultureInfo culture, string installerLocation) =>
        definition.ArgsFormattedWithCulture(culture);

    protected override string CommandFor(string installerLocation) => installerLocation;
}

/// <summary>
/// Installs an MSI package from the repository through msiexec.
/// </summary>
internal class MsiSetupExecutor : SetupExecutor
{
    public override SetupType Type => SetupType.Msi;

    public MsiSetupExecutor(ILogger logger, ISetupProcessRunner setupProcessRunner, IRegistryManager registryManager)
        : base(logger, setupProcessRunner, registryManager)
    {
    }

    protected override string ArgsFor(ManifestPreRequisiteFile definition, CultureInfo culture, string installerLocation) =>
        $"/i \"{installerLocation}\" {definition.ArgsFormattedWithCulture(culture)}";

    protected override string CommandFor(string installerLocation) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msiexec.exe");
}

/// <summary>
/// A prerequisite of a kind no executor runs: it fails without running anything.
/// </summary>
internal class NotSupportedSetupExecutor : SetupExecutorBase
{
    public override SetupType Type => SetupType.NotSupported;

    public NotSupportedSetupExecutor(IRegistryManager registryManager, ILogger logger) : base(registryManager, logger)
    {
    }

    public override Task<InTouch.Domain.PreRequisiteResult> Execute(ManifestPreRequisiteFile prerequisite)
    {
        Logger.Warn($"{prerequisite.FileName} has a setup type that is not supported");
        return Task.FromResult(InTouch.Domain.PreRequisiteResult.Failed);
    }
}

internal static class PreRequisiteArgs
{
    /// <summary>
    /// The manifest's installer arguments, with {0} standing for the UI culture's name (e.g. en-US).
    /// </summary>
    public static string ArgsFormattedWithCulture(this ManifestPreRequisiteFile prerequisite, CultureInfo culture) =>
        (prerequisite.Args ?? string.Empty).Replace("{0}", culture.Name);
}
