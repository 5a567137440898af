/*
 * Carries an operation's outcome as one of three statuses, together with the path of the generated
 * report file, which the property allows to be null.
 */
namespace InTouch.App.SupportData
{
    internal class SessionOperationResult
    {
        public SessionOperationResult(OperationStatusResult operationStatus, string generatedReportFilePath)
        {
            OperationStatus = operationStatus;
            GeneratedReportFilePath = generatedReportFilePath;
        }

        public OperationStatusResult OperationStatus { get; }

        public string? GeneratedReportFilePath { get; }

        public enum OperationStatusResult
        {
            Canceled, Faulted, Completed
        }
    }
}
