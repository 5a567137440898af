/*
 * Returns a configurator for a type string, and tells whether a string is a Windows service type.
 */
namespace InTouch.Workflows.Services.WindowsService
{
    public interface IWindowsServiceConfiguratorFactory
    {
        IWindowsServiceConfigurator GetConfigurator(string type);

        bool IsWindowsServiceType(string type);
    }
}
