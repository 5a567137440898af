/*
 * Exposes three workflow settings read by key from the inherited app settings; each property reads
 * the setting anew on every access.
 */
using InTouch.Configurations;
using System.Diagnostics.CodeAnalysis;

namespace InTouch.Workflows.Services.Configurations
{
    [ExcludeFromCodeCoverage]
    internal class WorkflowConfigurations : ConfigurationsProvider, IProvideWorkflowConfigurations
    {
        public string RegistryUrlAbout => AppSettings["RegistryUrlAbout"];
        public string UninstallToolRelativePath => AppSettings["UninstallToolRelativePath"];
        public string SwitcherRelativePath => AppSettings["SwitcherRelativePath"];
    }
}
