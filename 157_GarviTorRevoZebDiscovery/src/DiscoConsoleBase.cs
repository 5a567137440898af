/*
 * Subclasses LicensedConsole without adding members, only passing the application licence info to
 * the base constructor.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Revo.ZebDiscovery
{
    public class DiscoConsoleBase : LicensedConsole
    {
        public DiscoConsoleBase(ApplicationLicenceInfo appInfo) : base(appInfo)
        {
        }
    }
}
