/*
 * Outcomes of registering a log folder: success, or a logged failure of any kind.
 */
namespace VELNONOR.AppDiagnostics.SupportData.Logs.Services
{
    public enum RegistryLogFolderPathResultStatus
    {
        Registered,
        GeneralFailure
    }
}
