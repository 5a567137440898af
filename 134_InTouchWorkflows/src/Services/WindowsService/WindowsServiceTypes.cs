/*
 * Kinds of Windows service a configurator reports through its Type property.
 */
namespace InTouch.Workflows.Services.WindowsService
{
    public enum WindowsServiceTypes
    {
        WindowsService,
        TopShelfWindowsService
    }
}
