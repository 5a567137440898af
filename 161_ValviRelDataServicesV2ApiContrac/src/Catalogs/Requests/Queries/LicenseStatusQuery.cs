/*
 * License states 0 to 4, with Unknown = 0 as the value of an unset field.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests.Queries;

public enum LicenseStatusQuery
{
    Unknown = 0,
    Unlicensed = 1,
    Entitled = 2,
    Unentitled = 3,
    TrialAvailable = 4,
}
