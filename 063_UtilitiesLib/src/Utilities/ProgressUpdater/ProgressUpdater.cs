/*
 * Tracks one operation's progress text and percentage, raising an event for each change and for
 * starting and stopping. The lifecycle runs one way. Start may repeat until Stop, Stop needs a
 * prior Start, and a stopped updater cannot start again.
 */
using System;
using Utilities.ProgressUpdater.Interfaces;

namespace Utilities.ProgressUpdater
{
  internal class ProgressUpdater : IProgressUpdater
  {
    private bool m_HasStopped = false;

    private bool m_HasStarted = false;

    public double ProgressPercentage{ get; private set; }

    public string ProgressText { get; private set; } = string.Empty;

    public event EventHandler<double> ProgressPercentageUpdated;

    public event EventHandler<string> ProgressTextUpdated;

    public event EventHandler UpdaterStarted;

    public event EventHandler UpdaterStopped;

    public ProgressReportType LoadingType { get; private set; } 

    internal ProgressUpdater(ProgressReportType type)
    {
      this.LoadingType = type;
    }

    public void Start()
    {
      if (m_HasStopped)
      {
        throw new InvalidOperationException("Updater cannot be started after it has been stopped.");
      }

      if (m_HasStarted)
      {
        return;
      }

      this.m_HasStarted = true;
      // UpdaterStarted fires only on the first Start; the manager listens for it to make this
      // updater the current one.
      this.UpdaterStarted?.Invoke(this, EventArgs.Empty);
    }

    public void Stop()
    {
      if (!m_HasStarted)
      {
        throw new InvalidOperationException("Updater has not yet been started.");
      }

      if (m_HasStopped)
      {
        return;
      }

      m_HasStopped = true;
      // UpdaterStopped fires once, however many times Stop is called afterwards.
      this.UpdaterStopped?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateProgressText(string newText)
    {
      // Text and percentage updates are not tied to the lifecycle, so they are stored and raised
      // before Start or after Stop too.
      this.ProgressText = newText;
      this.ProgressTextUpdated?.Invoke(this, newText);
    }

    public void UpdateProgressPercentage(double percent)
    {
      // Both bounds are inclusive: 0 and 100 pass, while 100.5 throws.
      if (percent < 0 || percent > 100)
      {
        throw new InvalidOperationException("Progress percentage must be between 0 and 100.");
      }

      this.ProgressPercentage = percent;
      this.ProgressPercentageUpdated?.Invoke(this, percent);
    }
  }
}
