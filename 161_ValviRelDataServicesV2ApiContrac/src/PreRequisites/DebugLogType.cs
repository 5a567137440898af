/*
 * Debug log choice for a prerequisite, with None = 0 as the default.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites;

public enum DebugLogType
{
    None = 0,
    InstallShieldDebugLog = 1
}
