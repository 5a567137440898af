/*
 * Builds the setup-mode choices the wizard offers: install, update, repair and uninstall.
 * Availability is first worked out for InTouch alone, by comparing the installer manifest's
 * version with the installed one. When the session holds a defined bundle, the bundle's per-mode
 * app lists decide availability instead, and the InTouch result only picks the wording of each
 * description. Picking a choice calls SetMode on the session with the matching mode. The page
 * hides the Next button and cannot be cancelled.
 */
using System.Collections.ObjectModel;
using System.Linq;
using InTouch.Bootstrap.Services;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using Semver;
using static InTouch.Bootstrap.Properties.Resources;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

internal class SetupModeChoiceViewModel : WizardPage
{
    private readonly IInstallSessionConfigurator _session;

    public override bool ShowNextButton => false;
    public override bool CanCancel => false;
    public override bool CanExit => true;
    public ObservableCollection<Choice> Choices { get; } = new ObservableCollection<Choice>();

    public SetupModeChoiceViewModel(ITranslationService translator, IInstallSessionConfigurator session)
        : base(translator)
    {
        _session = session;

        var intouchChoices    = SetupChoiceForInTouch(translator);
        // The InTouch data is computed even when a bundle is present, because the bundle
        // descriptions are worded from it.
        var chosenAppChoices  = _session.Bundle.IsDefined ? SetupChoiceForBundle(translator, intouchChoices) : intouchChoices;

        // Install is left out of the list entirely when disabled. Update and repair are always
        // listed and are only disabled through their enabled flag, and uninstall is always listed
        // and enabled.
        if (chosenAppChoices.InstallEnabled)
        {
            // The install tooltip key is the install resource name plus _Tooltip, formatted with
            // the Application value.
            var install = new Choice(
                name       : translator.GetResource(nameof(SetupModeChoiceViewModel_Install)),
                description: chosenAppChoices.InstallDescriptionResource,
                icon       : "install_setup.png",
                select     : () => _session.SetMode(SetupMode.Install),
                enabled    : true,
                tooltip    : translator.GetFormattedResource($"{nameof(SetupModeChoiceViewModel_Install)}_Tooltip", chosenAppChoices.Application));

            Choices.Add(install);
        }

        var update = new Choice(
            name       : translator.GetResource(nameof(SetupModeChoiceViewModel_Update)),
            description: chosenAppChoices.UpdateDescriptionResource,
            icon       : "update_setup.png",
            select     : () => _session.SetMode(SetupMode.Update),
            enabled    : chosenAppChoices.UpdateEnabled,
            tooltip    : translator.GetFormattedResource($"{nameof(SetupModeChoiceViewModel_CannotUpdate_Tooltip)}", chosenAppChoices.Application));

        Choices.Add(update);

        var repair = new Choice(
            name       : translator.GetResource(nameof(SetupModeChoiceViewModel_Repair)),
            description: chosenAppChoices.RepairDescriptionResource,
            icon       : "repair_setup.png",
            select     : () => _session.SetMode(SetupMode.Repair),
            enabled    : chosenAppChoices.RepairEnabled,
            tooltip    : translator.GetFormattedResource($"{nameof(SetupModeChoiceViewModel_CannotRepair_Tooltip)}", chosenAppChoices.Application));

        Choices.Add(repair);

        var uninstall = new Choice(
            name       : translator.GetResource(nameof(SetupModeChoiceViewModel_Uninstall)),
            description: translator.GetResource(nameof(SetupModeChoiceViewModel_Uninstall_Description)),
            icon       : "uninstall_setup.png",
            select     : () => _session.SetMode(SetupMode.Uninstall),
            enabled    : true,
            tooltip    : translator.GetResource(nameof(SetupModeChoiceViewModel_Uninstall_Tooltip)));

        Choices.Add(uninstall);
    }

    private ApplicationChoicesData SetupChoiceForInTouch(ITranslationService translator)
    {
        // SemVersionStyles.Any lets loosely formatted strings parse, such as ones with a leading v
        // or no patch number. A string that still fails makes Parse throw, and then the
        // constructor throws.
        var installerInTouchVersion = SemVersion.Parse(_session.InstallerManifest.Version, SemVersionStyles.Any);

        // A null string is treated as no installed InTouch; the parse is then skipped and the
        // installed version stays null.
        var installedInTouchVersionString = InTouchService.VersionFor("InTouch");
        var instalelInTouchVersion        = installedInTouchVersionString is null ? null : SemVersion.Parse(installedInTouchVersionString, SemVersionStyles.Any);

        // Worked cases: installer 2.1.0 against installed 2.0.5 has precedence greater than zero,
        // so update is enabled and repair disabled. Installed 2.1.0 disables update and enables
        // repair. Nothing installed enables update and disables repair. Install is always enabled
        // here. Application carries the installed version string, null when none, for the
        // tooltips.
        return new ApplicationChoicesData
        {
            Application = installedInTouchVersionString,

            InstallEnabled = true,
            InstallDescriptionResource = translator.GetResource($"{nameof(SetupModeChoiceViewModel_Install)}_Full_NoPayload_Description"),

            UpdateEnabled = instalelInTouchVersion is null || SemVersion.ComparePrecedence(installerInTouchVersion, instalelInTouchVersion) > 0,
            UpdateDescriptionResource = translator.GetResource($"{nameof(SetupModeChoiceViewModel_Update)}_Full_NoPayload_Description"),

            RepairEnabled = instalelInTouchVersion is not null && installerInTouchVersion == instalelInTouchVersion,
            RepairDescriptionResource = translator.GetResource($"{nameof(SetupModeChoiceViewModel_Repair)}_Full_NoPayload_Description")
        };
    }

    private ApplicationChoicesData SetupChoiceForBundle(ITranslationService translator, ApplicationChoicesData intouchChoices)
    {
        // Each mode follows the same pattern. It collects the bundle's app names for that mode and
        // shows them joined by commas, falling back to the bundle name when the list is empty. The
        // mode is enabled only when that list is non-empty.
        var installable      = _session.Bundle.AppsAvailableForInstall.Select(p => p.AppName).ToList();
        var appName_install  = installable.Any() ? string.Join(", ", installable) : _session.Bundle.Name;
        // The key gains _WithoutInTouch when InTouch itself cannot take that mode, e.g.
        // SetupModeChoiceViewModel_Update_Full_WithPayload_WithoutInTouch_Description. For install
        // the flag is always true from SetupChoiceForInTouch, so the plain key is used.
        var install          = translator.GetFormattedResource($"{nameof(SetupModeChoiceViewModel_Install)}_Full_WithPayload{(intouchChoices.InstallEnabled ? "" : "_WithoutInTouch")}_Description", appName_install);

        var updatable        = _session.Bundle.AppsAvailableForUpdate.Select(p => p.AppName).ToList();
        var appName_update   = updatable.Any() ? string.Join(", ", updatable) : _session.Bundle.Name;
        var update           = translator.GetFormattedResource($"{nameof(SetupModeChoiceViewModel_Update)}_Full_WithPayload{(intouchChoices.UpdateEnabled ? "" : "_WithoutInTouch")}_Description", appName_update);

        var repairable       = _session.Bundle.AppsAvailableForRepair.Select(p => p.AppName).ToList();
        var appName_repair   = repairable.Any() ? string.Join(", ", repairable) : _session.Bundle.Name;
        var repair           = translator.GetFormattedResource($"{nameof(SetupModeChoiceViewModel_Repair)}_Full_WithPayload{(intouchChoices.RepairEnabled ? "" : "_WithoutInTouch")}_Description", appName_repair);

        return new ApplicationChoicesData
        {
            Application                = _session.Bundle.Name,
            InstallEnabled             = installable.Any(),
            InstallDescriptionResource = install,
            UpdateEnabled              = updatable.Any(),
            UpdateDescriptionResource  = update,
            RepairEnabled              = repairable.Any(),
            RepairDescriptionResource  = repair
        };
    }

    /// <summary>
    /// Holds per-mode enabled flags and translated descriptions for one target, InTouch alone or a
    /// bundle. Both builders set every description before the data is used.
    /// </summary>
    private class ApplicationChoicesData
    {
        internal string? Application { get; set; }

        internal bool InstallEnabled { get; set; }

        internal Translation InstallDescriptionResource { get; set; } = null!;

        internal bool UpdateEnabled { get; set; }

        internal Translation UpdateDescriptionResource { get; set; } = null!;

        internal bool RepairEnabled { get; set; }

        internal Translation RepairDescriptionResource { get; set; } = null!;
    }
}
