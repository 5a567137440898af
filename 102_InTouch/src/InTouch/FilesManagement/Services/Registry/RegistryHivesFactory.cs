/*
 * Creates a new RegistryHives instance on every read of RegistryHives.
 */
namespace InTouch.FilesManagement.Services.Registry;

internal static class RegistryHivesFactory
{
    public static IRegistryHives RegistryHives => new RegistryHives();
}
