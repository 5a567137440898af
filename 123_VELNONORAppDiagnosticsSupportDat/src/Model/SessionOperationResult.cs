/*
 * Carries the outcome of a support data run: a status and the generated report path, both set once
 * in the constructor.
 */
namespace VELNONOR.AppDiagnostics.SupportData.Files.Model
{
    public class SessionOperationResult
    {
        public SessionOperationResult(OperationStatusResult operationStatus,
            string generatedReportFilePath)
        {
            OperationStatus = operationStatus;
            GeneratedReportFilePath = generatedReportFilePath;
        }

        public OperationStatusResult OperationStatus { get; }

        public string GeneratedReportFilePath { get; }

        /// <summary>
        /// Canceled is the first member, so it is the default value of this enum.
        /// </summary>
        public enum OperationStatusResult
        {
            Canceled,
            Faulted,
            Completed
        }
    }
}
