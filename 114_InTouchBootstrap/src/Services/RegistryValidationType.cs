/*
 * Which registry check applies to an item: none, display-name lookup, minimum version, or path
 * existence.
 */
namespace InTouch.Bootstrap.Services
{
    public enum RegistryValidationType
    {
        None,
        UninstallLookUpByDisplayName,
        MinVersionValidationOnPath,
        PathExists,
    }
}
