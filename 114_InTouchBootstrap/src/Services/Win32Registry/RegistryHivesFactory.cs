/*
 * Returns a new RegistryHives instance on every read of the property instead of sharing one.
 */
namespace InTouch.Bootstrap.Services.Win32Registry
{
    internal static class RegistryHivesFactory
    {
        public static IRegistryHives RegistryHives => new RegistryHives();
    }
}
