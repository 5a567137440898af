/*
 * Installer kind with implicit values Exe = 0 and Msi = 1, so inserting a member earlier would
 * renumber the ones after it.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites;

public enum PreRequisiteType
{
    Exe,
    Msi
}
