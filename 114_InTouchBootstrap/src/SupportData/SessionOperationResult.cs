/*
 * Immutable outcome of a support-data session: canceled, faulted or completed, plus the path of
 * any generated report, which may be null.
 */
namespace InTouch.Bootstrap.SupportData;

internal class SessionOperationResult
{
    public SessionOperationResult(OperationStatusResult operationStatus, string? generatedReportFilePath)
    {
        OperationStatus = operationStatus;
        GeneratedReportFilePath = generatedReportFilePath;
    }

    public OperationStatusResult OperationStatus { get; }
    public string? GeneratedReportFilePath { get; }
    public enum OperationStatusResult
    {
        Canceled,
        Faulted,
        Completed
    }
}
