/*
 * Contract for a progress reporter that raises events when its percentage or text changes and when
 * it starts or stops. LoadingType tells whether it reports percentages or runs perpetually.
 */
using System;

namespace Utilities.ProgressUpdater.Interfaces
{
    public interface IProgressUpdater
    {
        event EventHandler<double> ProgressPercentageUpdated;
        event EventHandler<string> ProgressTextUpdated;

        event EventHandler UpdaterStarted;
        event EventHandler UpdaterStopped;

        ProgressReportType LoadingType { get; }
        double ProgressPercentage { get; }
        string ProgressText { get; }

        void Start();
        void Stop();
        void UpdateProgressText(string newText);
        void UpdateProgressPercentage(double percent);
    }
}
