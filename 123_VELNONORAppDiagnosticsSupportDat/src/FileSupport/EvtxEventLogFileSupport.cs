/*
 * Writes an event log category to a file with the "evtx" extension. It does this by passing the
 * path and date chosen by BaseEventLogFileSupport to
 * IEventLogExporterService.GenerateEvtxEventLogFile.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.Services;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using VELNONOR.Utils;
using System;

namespace VELNONOR.AppDiagnostics.SupportData.Files.FileSupport
{
    internal class EvtxEventLogFileSupport : BaseEventLogFileSupport
    {
        private readonly IEventLogExporterService _eventLogExporterService;

        /// <summary>
        /// The category is checked and stored by the base constructor, and the exporter service
        /// comes from dependency injection.
        /// </summary>
        public EvtxEventLogFileSupport(IEventLogExporterService eventLogExporterService, string category)
            : base(category, "evtx")
        {
            ArgumentGuard.ArgumentNotNull(eventLogExporterService, nameof(eventLogExporterService));

            _eventLogExporterService = eventLogExporterService;
        }

        protected override bool GenerateEventLogFile(string logCategory, DateTime logTime, string logFilePath)
        {
            return _eventLogExporterService.GenerateEvtxEventLogFile(logCategory, logTime, logFilePath);
        }
    }
}
