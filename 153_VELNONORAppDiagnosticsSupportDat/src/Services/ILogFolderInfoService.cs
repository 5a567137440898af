/*
 * Lets callers register an application's log folder and look it up by application code, reporting
 * outcomes as status values.
 */
using VELNONOR.AppDiagnostics.SupportData.Logs.DataContracts;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.Services
{
    public interface ILogFolderInfoService
    {
        RegistryLogFolderPathResultStatus RegisterLogFolderPath(LogFolderInfo logFolderInfo);

        (OperationResultStatus operationResult, LogFolderInfo info) GetLogFolderPath(string applicationCode);
    }
}
