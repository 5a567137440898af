/*
 * Contract for a factory that creates progress updaters by report type and relays their text,
 * percentage and status changes.
 */
using System;

namespace Utilities.ProgressUpdater.Interfaces
{
    public interface IProgressUpdaterManager
    {
        event EventHandler<bool> PercentageBasedProgressStatusChanged;
        event EventHandler<bool> PerpetualBasedProgressStatusChanged;

        event EventHandler<string> ProgressTextUpdated;
        event EventHandler<double> ProgressPercentageUpdated;

        IProgressUpdater CreateNewProgressUpdater(ProgressReportType type);
    }
}
