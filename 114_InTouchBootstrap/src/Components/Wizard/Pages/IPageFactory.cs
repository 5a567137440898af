/*
 * Read-only page sequences, one per setup flow: mode choice, install, uninstall, repair,
 * reinstall, and the reboot-related flows.
 */
using System.Collections.Generic;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
    internal interface IPageFactory
    {
        IReadOnlyCollection<IWizardPage> ModeChoices { get; }
        IReadOnlyCollection<IWizardPage> Installation { get; }
        IReadOnlyCollection<IWizardPage> Uninstallation { get; }
        IReadOnlyCollection<IWizardPage> Repair { get; }
        IReadOnlyCollection<IWizardPage> RebootInstallation { get; }
        IReadOnlyCollection<IWizardPage> RebootRepair { get; }
        IReadOnlyCollection<IWizardPage> RebootRequired { get; }
        IReadOnlyCollection<IWizardPage> ReInstallation { get; }
    }
}
