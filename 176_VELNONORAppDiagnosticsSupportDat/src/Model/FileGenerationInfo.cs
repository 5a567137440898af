/*
 * Holds the get-only inputs passed to file generators and compressors. The constructor validates
 * the output folder, output name and session strings, then stores every value as given.
 */
using System;
using System.Collections.Generic;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model
{
    public class FileGenerationInfo
    {
        public string OutputDir { get; }
        public string OutputName { get; }
        public string SessionId { get; }
        public DateTime EventLogsDate { get; }
        public IEnumerable<string> ApplicationCodes{ get; }

        public FileGenerationInfo(
            string outputDir,
            string outputName,
            string sessionId,
            DateTime eventLogsDate,
            IEnumerable<string> applicationCodes)
        {
            // Each check rejects null, empty and whitespace-only values; eventLogsDate and
            // applicationCodes are not checked, so ApplicationCodes may be null.
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(outputDir, nameof(outputDir));
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(outputName, nameof(outputName));
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(sessionId, nameof(sessionId));
            OutputDir = outputDir;
            OutputName = outputName;
            SessionId = sessionId;
            EventLogsDate = eventLogsDate;
            // The reference is stored, not a copy of the sequence.
            ApplicationCodes = applicationCodes;
        }
    }
}
