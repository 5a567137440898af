/*
 * Registry check kinds 0 to 3; None = 0 is the value of an unset field.
 */
using InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Requests;

namespace InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites;

public enum RegistryValidationType
{
    None = 0,
    UninstallLookUpByDisplayName = 1,
    MinVersionValidationOnPath = 2,
    PathExists = 3
}
