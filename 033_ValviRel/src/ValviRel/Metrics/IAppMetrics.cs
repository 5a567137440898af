using System.Diagnostics;

namespace InTouch.Metrics;

/// <summary>
/// A contract to report usage metrics of an external application.
/// </summary>
public interface IAppMetrics
{
    /// <summary>
    /// Reports the button click event analysis.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="app">The application.</param>
    /// <param name="timer">The timer.</param>
    void ReportButtonClick(string name, string app, Stopwatch timer);

    /// <summary>
    /// Reports the close application to tray.
    /// </summary>
    void ReportCloseToTray();

    /// <summary>
    /// Reports the shutdown application.
    /// </summary>
    void ReportShutdownApplication();

    /// <summary>
    /// Reports the application start.
    /// </summary>
    void ReportApplicationStart();
}
