/*
 * Four access levels; Unknown = 0 is what an unset field of this type holds.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests;

public enum AccessType
{
    Unknown = 0,
    Internal = 1,
    Development = 2,
    Public = 3
}
