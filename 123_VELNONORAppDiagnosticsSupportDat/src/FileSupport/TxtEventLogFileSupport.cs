/*
 * Writes an event log category to a file with the "log" extension. It does this by passing the
 * path and date chosen by BaseEventLogFileSupport to
 * IEventLogExporterService.GenerateEventLogFile.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.Services;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using VELNONOR.Utils;
using System;

namespace VELNONOR.AppDiagnostics.SupportData.Files.FileSupport
{
    internal class TxtEventLogFileSupport : BaseEventLogFileSupport
    {
        private readonly IEventLogExporterService _eventLogExporterService;

        /// <summary>
        /// The category is checked and stored by the base constructor, and the exporter service
        /// comes from dependency injection.
        /// </summary>
        public TxtEventLogFileSupport(IEventLogExporterService eventLogExporterService, string category)
            : base(category, "log")
        {
            ArgumentGuard.ArgumentNotNull(eventLogExporterService, nameof(eventLogExporterService));

            _eventLogExporterService = eventLogExporterService;
        }

        protected override bool GenerateEventLogFile(string logCategory, DateTime logTime, string logFilePath)
        {
            return _eventLogExporterService.GenerateEventLogFile(logCategory, logTime, logFilePath);
        }
    }
}
