/*
 * Exports an event log category for a date to a path, as text or evtx, and reports success.
 */
using System;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Services
{
    public interface IEventLogExporterService
    {
        bool GenerateEventLogFile(string logCategory, DateTime logTime, string logFilePath);

        bool GenerateEvtxEventLogFile(string logCategory, DateTime logTime, string logFilePath);
    }
}
