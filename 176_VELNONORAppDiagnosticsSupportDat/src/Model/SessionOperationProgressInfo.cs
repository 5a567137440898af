/*
 * Holds a get-only progress snapshot of a session operation: its current stage, a percentage and a
 * file name.
 */
using System;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model
{
    public class SessionOperationProgressInfo
    {
        public enum SessionOperationCurrentStage
        {
            Preparing,
            Generating,
            Compressing,
            Completing
        }

        public SessionOperationCurrentStage CurrentStage { get; }
        public double ProgressValue { get; }

        public string FileName { get; }

        public SessionOperationProgressInfo(SessionOperationCurrentStage currentStage, double progressValue, string fileName)
        {
            CurrentStage = currentStage;
            // Clamps the value to 0–100, so 150 becomes 100 and -5 becomes 0, while values inside
            // the range pass unchanged.
            ProgressValue = Math.Max(0, Math.Min(100, progressValue));
            FileName = fileName;
        }
    }
}
