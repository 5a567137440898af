using Velnonor.Logging;
using InTouch.Metrics.Abstractions;
using System;
using System.Diagnostics;

namespace InTouch.Metrics
{
    internal class MetricsReporter(ILogger logger) : IMetricsReporter, IServiceMetrics, IAppMetrics
    {
        private readonly ILogger _logger = logger;

        /// <summary>
        /// Reports a network measurement. Format - "Network of '{0}' version '{1}' in context '{2}' for id '{3}' finished with '{4}' downloads and '{5}' cached in '{6}'"
        /// </summary>
        public void ReportNetworkPerformance(dynamic payload, Guid id, (int downloadedCount, int cachedCount) resume, Stopwatch timer)
        {
            // Only the two counts are used; the stopwatch is read once, so the logged time is
            // whatever has elapsed at this call, running or not.
            var (downloadedCount, cachedCount) = resume;

            var message = "Network of '{0}' version '{1}' in context '{2}' for id '{3}' finished with '{4}' downloads and '{5}' cached in '{6}'";

            // The payload is dynamic, so Manifest, Name, FullVersionName and Context are bound at
            // run time; a payload missing any of them throws a binder exception here rather than
            // failing to compile.
            LogMetric(string.Format(message, payload.Manifest.Name, payload.Manifest.FullVersionName, payload.Context, id, downloadedCount, cachedCount, timer.Elapsed));
        }

        /// <summary>
        /// Reports a workflow on success. Format - "{0} Workflow succeeded '{1}' of '{2}' version '{3}' in context '{4}' took '{5}' and triggered by user '{6}'"
        /// </summary>
        public void ReportWorkflowSuccess(Stopwatch timer, string workflowName, bool userTriggered, dynamic payload)
        {
            var message = "{0} Workflow succeeded '{1}' of '{2}' version '{3}' in context '{4}' took '{5}' and triggered by user '{6}'";

            // Index 0 is the workflow name and index 1 the payload Id, so the name leads the
            // message and the Id is the quoted value after "succeeded".
            LogMetric(string.Format(message, workflowName, payload.Id, payload.Manifest.Name, payload.Manifest.FullVersionName, payload.Context, timer.Elapsed, userTriggered));
        }

        /// <summary>
        /// Reports a workflow on error. Format - "{0} Workflow error '{1}' of '{2}' version '{3}' in context '{4}' took '{5}' and triggered by user '{6}' finished with status '{7}'"
        /// </summary>
        public void ReportWorkflowError(Stopwatch timer, string workflowName, bool userTriggered, dynamic payload, string errorStatus)
        {
            var message = "{0} Workflow error '{1}' of '{2}' version '{3}' in context '{4}' took '{5}' and triggered by user '{6}' finished with status '{7}'";

            // Eight arguments fill placeholders 0 to 7; adding a placeholder without an argument
            // throws a FormatException at run time.
            LogMetric(string.Format(message, workflowName, payload.Id, payload.Manifest.Name, payload.Manifest.FullVersionName, payload.Context, timer.Elapsed, userTriggered, errorStatus));
        }

        /// <summary>
        /// Reports a workflow on cancelation. Format - "{0} Workflow cancelled '{1}' of '{2}' version '{3}' in context '{4}' took '{5}' and triggered by user '{6}' finished with status '{7}'"
        /// </summary>
        public void ReportWorkflowCancellation(Stopwatch timer, string workflowName, bool userTriggered, dynamic payload, string cancelStatus)
        {
            var message = "{0} Workflow cancelled '{1}' of '{2}' version '{3}' in context '{4}' took '{5}' and triggered by user '{6}' finished with status '{7}'";

            LogMetric(string.Format(message, workflowName, payload.Id, payload.Manifest.Name, payload.Manifest.FullVersionName, payload.Context, timer.Elapsed, userTriggered, cancelStatus));
        }

        /// <summary>
        /// Reports a setting update. Format - "Setting '{0}' updated to '{1}'"
        /// </summary>
        public void ReportSettingsUpdate(string setting, string value)
        {
            LogMetric($"Setting '{setting}' updated to '{value}'");
        }

        /// <summary>
        /// Reports service initialization
        /// </summary>
        public void ReportCulture()
        {
            // CurrentCulture belongs to the calling thread, so the logged culture reflects
            // whichever thread makes this call.
            LogMetric($"Service started with Culture as '{System.Threading.Thread.CurrentThread.CurrentCulture}'");
        }

        /// <summary>
        /// Reports a click on Button
        /// </summary>
        public void ReportButtonClick(string name, string app, Stopwatch timer)
        {
            // The elapsed time is read as the line is built, so a stopwatch still running keeps
            // counting after this entry.
            LogMetric($"Button '{name}' clicked for '{app}' and took '{timer.Elapsed}'");
        }

        /// <summary>
        /// Reports a minimize close to tray
        /// </summary>
        public void ReportCloseToTray()
        {
            LogMetric("Application minimized to tray");
        }

        /// <summary>
        /// Reports an application shutdown request
        /// </summary>
        public void ReportShutdownApplication()
        {
            LogMetric("Application shutdown requested");
        }

        /// <summary>
        /// Reports an applicationStart
        /// </summary>
        public void ReportApplicationStart()
        {
            // Both cultures are read from the calling thread; only this entry records the UI
            // culture.
            LogMetric($"Application started with Culture as '{System.Threading.Thread.CurrentThread.CurrentCulture}' and UICulture as '{System.Threading.Thread.CurrentThread.CurrentUICulture}'");
        }

        private void LogMetric(string message)
        {
            // Every metric goes through here at Info level with a fixed "[METRIC]" prefix, which
            // keeps these entries separable from other log output.
            _logger.Info($"[METRIC] {message}");
        }
    }
}
