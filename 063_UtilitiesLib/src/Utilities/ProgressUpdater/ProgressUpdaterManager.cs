using System;
using System.Collections.Generic;
using System.Linq;

using Utilities.ProgressUpdater.Interfaces;

namespace Utilities.ProgressUpdater
{
  /// <summary>
  /// Forwards progress from the most recently started updater only. An earlier updater becomes
  /// active again when every later one has stopped.
  /// </summary>
  public class ProgressUpdaterManager : IProgressUpdaterManager, IDisposable
  {
    private List<IProgressUpdater> m_Updaters = new List<IProgressUpdater>();

    private readonly object s_Lock = new object();

    public event EventHandler<bool> PercentageBasedProgressStatusChanged;
    public event EventHandler<bool> PerpetualBasedProgressStatusChanged;
    public event EventHandler<string> ProgressTextUpdated;
    public event EventHandler<double> ProgressPercentageUpdated;

    /// <summary>
    /// Only start and stop are hooked here. Update events are attached on Start, so an updater that
    /// never starts is never tracked.
    /// </summary>
    public IProgressUpdater CreateNewProgressUpdater(ProgressReportType type)
    {
      // Create new progress updator.
      var progress = new ProgressUpdater(type);

      // Hook brand new updater to the manager's progress updater so that the manager knows when its started/stopped.
      progress.UpdaterStarted += this.OnUpdaterStart;
      progress.UpdaterStopped += this.OnUpdaterStopped;

      return progress;
    }

    private void OnProgressPercentageUpdated(object sender, double percent)
    {
      if (!(sender is IProgressUpdater))
      {
        return;
      }

      // If this was before I would have used a class level varibale to store the current updater instead of using this lock and this if.
      lock (s_Lock)
      {
        // Only the last started updater forwards; any other sender is ignored.
        if (sender == this.m_Updaters.Last())
        {
          // Raised on a thread-pool task, so listeners run outside the lock and their order
          // relative to other events is not fixed. FireUpdateEvents, by contrast, raises
          // synchronously while the lock is held.
          System.Threading.Tasks.Task.Run(() => this.ProgressPercentageUpdated?.Invoke(this, percent));
        }
      }
    }

    private void OnProgressTextUpdated(object sender, string newText)
    {
      if (!(sender is IProgressUpdater))
      {
        return;
      }

      // If this was before I would have used a class level varibale to store the current updater instead of using this lock and this if.
      lock (s_Lock)
      {
        if (sender == this.m_Updaters.Last())
        {
          System.Threading.Tasks.Task.Run(() => this.ProgressTextUpdated?.Invoke(this, newText));
        }
      }
    }

    private void OnUpdaterStopped(object sender, EventArgs e)
    {
      IProgressUpdater updater = sender as IProgressUpdater;

      if (updater == null)
      {
        return;
      }

      // All handlers are detached before removal, so the stopped updater keeps no delegate
      // pointing to this manager.
      lock (s_Lock)
      {
        // Remove update and start stop events for updater that is stopping.
        this.RemoveUpdateEvents(updater);
        this.RemoveStartStopEvents(updater);

        // Remove it from the list of updaters.
        this.m_Updaters.Remove(updater);

        // Hook up update events for the new last updater in the list.
        IProgressUpdater lastUpdater = this.m_Updaters.LastOrDefault();

        if (lastUpdater != null)
        {
          // The previous updater resumes forwarding, and its current state is replayed so
          // listeners see it at once.
          this.AttachUpdateEvents(lastUpdater);
          this.FireUpdateEvents(lastUpdater);
        }
        else
        {
          // With no updaters left, listeners are reset: both mode flags false, 0 percent and empty
          // text.
          this.FireClearEvents();
        }
      }
    }

    private void OnUpdaterStart(object sender, EventArgs e)
    {
      IProgressUpdater updater = sender as IProgressUpdater;

      if (updater == null)
      {
        return;
      }

      lock (s_Lock)
      {
        IProgressUpdater lastUpdater = this.m_Updaters.LastOrDefault();

        // If there is a current updater, remove all update events for it.
        if (lastUpdater != null)
        {
          // The previous updater stays in the list but stops forwarding until it is last again.
          this.RemoveUpdateEvents(lastUpdater);
        }

        // Hook up update events for the new updater.
        this.AttachUpdateEvents(updater);

        // Add updater to list.
        this.m_Updaters.Add(updater);

        // Fire update events.
        this.FireUpdateEvents(updater);
      }
    }

    private void AttachUpdateEvents(IProgressUpdater updater)
    {
      updater.ProgressPercentageUpdated += this.OnProgressPercentageUpdated;
      updater.ProgressTextUpdated += this.OnProgressTextUpdated;
    }

    private void RemoveUpdateEvents(IProgressUpdater updater)
    {
      updater.ProgressPercentageUpdated -= this.OnProgressPercentageUpdated;
      updater.ProgressTextUpdated -= this.OnProgressTextUpdated;
    }

    private void RemoveStartStopEvents(IProgressUpdater updater)
    {
      updater.UpdaterStarted -= this.OnUpdaterStart;
      updater.UpdaterStopped -= this.OnUpdaterStopped;
    }

    private void FireUpdateEvents(IProgressUpdater updater)
    {
      // Both mode events fire every time, and at most one of them is true.
      this.PercentageBasedProgressStatusChanged?.Invoke(this, updater.LoadingType == ProgressReportType.Percentage);
      this.PerpetualBasedProgressStatusChanged?.Invoke(this, updater.LoadingType == ProgressReportType.Perpetual);
      this.ProgressPercentageUpdated?.Invoke(this, updater.ProgressPercentage);
      this.ProgressTextUpdated?.Invoke(this, updater.ProgressText);
    }

    private void FireClearEvents()
    {
      this.PercentageBasedProgressStatusChanged?.Invoke(this, false);
      this.PerpetualBasedProgressStatusChanged?.Invoke(this, false);
      this.ProgressPercentageUpdated?.Invoke(this, 0);
      this.ProgressTextUpdated?.Invoke(this, string.Empty);
    }

    private bool m_DisposedValue;

    protected virtual void Dispose(bool disposing)
    {
      if (!this.m_DisposedValue)
      {
        if (disposing)
        {
          // Iterates a copy because Stop raises UpdaterStopped, which removes the updater from
          // m_Updaters during the loop. The list only holds started updaters, so Stop does not
          // throw here.
          foreach (IProgressUpdater updaters in this.m_Updaters.ToList())
          {
            updaters.Stop();
          }

          this.m_Updaters = null;
        }
      }

      this.m_DisposedValue = true;
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
