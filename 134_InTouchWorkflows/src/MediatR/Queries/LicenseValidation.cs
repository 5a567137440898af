/*
 * Outcomes of a license check, including a case for license information not being loaded.
 */
namespace InTouch.Workflows.MediatR.Queries
{
    public enum LicenseValidation
    {
        Valid,
        Invalid,
        LicenseInformationNotLoaded
    }
}
