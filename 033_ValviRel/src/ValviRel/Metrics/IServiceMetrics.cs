using System;
using System.Diagnostics;

namespace InTouch.Metrics;

/// <summary>
/// A contract implemented by other auxiliary services to collect and send metrics to the analytics service.
/// </summary>
public interface IServiceMetrics
{
    /// <summary>
    /// Reports the network performance measuring request executing time.
    /// </summary>
    /// <param name="payload">The payload.</param>
    /// <param name="id">The identifier.</param>
    /// <param name="resume">The status of the resume.</param>
    /// <param name="timer">The timer.</param>
    void ReportNetworkPerformance(object payload, Guid id, (int downloadedCount, int cachedCount) resume, Stopwatch timer);

    /// <summary>
    /// Reports the workflow success.
    /// </summary>
    /// <param name="timer">The timer.</param>
    /// <param name="workflowName">Name of the workflow.</param>
    /// <param name="userTriggered">if set to <c>false</c> then it is triggered by timer mainly.</param>
    /// <param name="payload">The payload to serialize and dump the warning event.</param>
    void ReportWorkflowSuccess(Stopwatch timer, string workflowName, bool userTriggered, object payload);

    /// <summary>
    /// Reports the workflow error.
    /// </summary>
    /// <param name="timer">The timer.</param>
    /// <param name="workflowName">Name of the workflow.</param>
    /// <param name="userTriggered">if set to <c>false</c> then it is triggered by timer mainly.</param>
    /// <param name="payload">The payload to serialize and dump the error event.</param>
    /// <param name="errorStatus">The error status.</param>
    void ReportWorkflowError(Stopwatch timer, string workflowName, bool userTriggered, object payload, string errorStatus);

    /// <summary>
    /// Reports the workflow cancellation.
    /// </summary>
    /// <param name="timer">The timer.</param>
    /// <param name="workflowName">Name of the workflow.</param>
    /// <param name="userTriggered">if set to <c>false</c> then it is triggered by timer mainly.</param>
    /// <param name="payload">The payload to serialize and dump the warning event.</param>
    /// <param name="cancelStatus">The Cancel status.</param>
    void ReportWorkflowCancellation(Stopwatch timer, string workflowName, bool userTriggered, object payload, string cancelStatus);

    /// <summary>
    /// Reports the settings update.
    /// </summary>
    /// <param name="setting">The setting.</param>
    /// <param name="value">The value.</param>
    void ReportSettingsUpdate(string setting, string value);

    /// <summary>
    /// Reports the culture.
    /// </summary>
    void ReportCulture();
}
