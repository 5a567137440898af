/*
 * Outcomes of a log-folder lookup, distinguishing an unknown application code from any other
 * failure.
 */
namespace VELNONOR.AppDiagnostics.SupportData.Logs.Services
{
    public enum OperationResultStatus
    {
        Found,
        FailedApplicationCodeNotFound,
        GeneralFailure
    }
}
