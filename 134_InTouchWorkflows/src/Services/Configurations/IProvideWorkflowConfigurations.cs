
/*
 * Read-only workflow settings: RegistryUrlAbout plus relative paths to the uninstall tool and the
 * switcher.
 */
namespace InTouch.Workflows.Services.Configurations
{
    public interface IProvideWorkflowConfigurations
    {
        string RegistryUrlAbout { get; }
        string UninstallToolRelativePath { get; }
        string SwitcherRelativePath { get; }
    }
}
