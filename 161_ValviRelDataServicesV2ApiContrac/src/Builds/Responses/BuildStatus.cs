/*
 * Outcome codes 0 to 3 carried by BuildVerifyResponse; AppNotFound, at 0, is also the default
 * value.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Responses;

public enum BuildStatus
{
    AppNotFound = 0,
    VersionNotFound = 1,
    VersionAlreadyExists = 2,
    VersionAlreadyExistsButCommitShaIsDifferent = 3
}
