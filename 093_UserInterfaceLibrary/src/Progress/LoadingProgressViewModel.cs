/*
 * Mirrors the events of a progress updater manager into bindable properties for a loading display:
 * text, a percentage bar with its visibility, and a busy spinner with its visibility. The
 * constructor subscribes four handlers. Each handler switches to the WPF UI thread before setting
 * its property, and the setter raises a change notification. Dispose removes the same four
 * handlers, so the updater no longer holds a reference to this view model or drives it.
 */
using System;
using UserInterfaceLibrary.MVVMComponents;
using Utilities.ProgressUpdater.Interfaces;

namespace UserInterfaceLibrary.Progress
{
    /// <summary>
    /// View model used to display binding simultaneous updateable loading data
    /// </summary>
    public class LoadingProgressViewModel : ViewModel, IDisposable
    {
        private string m_LoadingText;
        private double m_LoadingProgress;
        private bool m_LoadingProgressBarVisible;
        private bool m_LoadingSpinnerVisible;
        /// <summary>
        /// Kept so that Dispose can unsubscribe from the same instance the constructor subscribed
        /// to.
        /// </summary>
        private IProgressUpdaterManager m_LoadingUpdater;
        /// <summary>
        /// Set after the first unsubscription, so further Dispose calls do nothing.
        /// </summary>
        private bool m_DisposedValue;

        /// <summary>
        /// The loading text to display
        /// </summary>
        public string LoadingText
        {
            get
            {
                return this.m_LoadingText;
            }
            set
            {
                this.m_LoadingText = value;
                // The string passed must match the property name exactly for bindings to refresh;
                // the other setters follow the same rule.
                this.notifyPropertyChanged("LoadingText");
            }
        }

        /// <summary>
        /// The value to display in the progress bar
        /// </summary>
        public double LoadingProgress
        {
            get
            {
                return this.m_LoadingProgress;
            }
            set
            {
                this.m_LoadingProgress = value;
                this.notifyPropertyChanged("LoadingProgress");
            }
        }

        /// <summary>
        /// True - show the progress bar. False - hide it.
        /// </summary>
        public bool LoadingProgressBarVisible
        {
            get
            {
                return this.m_LoadingProgressBarVisible;
            }
            set
            {
                this.m_LoadingProgressBarVisible = value;
                this.notifyPropertyChanged("LoadingProgressBarVisible");
            }
        }

        /// <summary>
        /// True - show the busy indicator/ spinner. False - hide it.
        /// </summary>
        public bool LoadingSpinnerVisible
        {
            get
            {
                return this.m_LoadingSpinnerVisible;
            }
            set
            {
                this.m_LoadingSpinnerVisible = value;
                this.notifyPropertyChanged("LoadingSpinnerVisible");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="progressUpdater">The progress updater to listen to.</param>
        public LoadingProgressViewModel(IProgressUpdaterManager progressUpdater) : base(false)
        {
            this.m_LoadingUpdater = progressUpdater;

            // Percentage events toggle the bar and perpetual events toggle the spinner, so a
            // caller can show either indicator depending on whether progress is measurable.
            this.m_LoadingUpdater.PercentageBasedProgressStatusChanged += UpdateLoadingProgressBarVisible;
            this.m_LoadingUpdater.PerpetualBasedProgressStatusChanged += UpdateLoadingSpinnerVisible;
            this.m_LoadingUpdater.ProgressTextUpdated += UpdateLoadingText;
            this.m_LoadingUpdater.ProgressPercentageUpdated += UpdateLoadingProgress;
        }

        private void UpdateLoadingText(object sender, string text)
        {
            // Dispatcher.Invoke is synchronous, so the updater's thread waits until the UI thread
            // has applied the value; when Application.Current is null, the null-conditional skips
            // the whole chain and the update is dropped.
            System.Windows.Application.Current
                ?.Dispatcher
                .Invoke(() =>
                {
                    this.LoadingText = text;
                });
        }

        private void UpdateLoadingProgressBarVisible(object sender, bool isVisible)
        {
            System.Windows.Application.Current
                ?.Dispatcher
                .Invoke(() =>
                {
                    this.LoadingProgressBarVisible = isVisible;
                });
        }

        private void UpdateLoadingSpinnerVisible(object sender, bool isVisible)
        {
            System.Windows.Application.Current
                ?.Dispatcher
                .Invoke(() =>
                {
                    this.LoadingSpinnerVisible = isVisible;
                });
        }

        private void UpdateLoadingProgress(object sender, double progress)
        {
            System.Windows.Application.Current
                ?.Dispatcher
                .Invoke(() =>
                {
                    this.LoadingProgress = progress;
                });
        }

        /// <summary>
        /// Each -= must name the same method group used in the constructor for the handler to be
        /// removed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                this.m_LoadingUpdater.PercentageBasedProgressStatusChanged -= UpdateLoadingProgressBarVisible;
                this.m_LoadingUpdater.PerpetualBasedProgressStatusChanged -= UpdateLoadingSpinnerVisible;
                this.m_LoadingUpdater.ProgressTextUpdated -= UpdateLoadingText;
                this.m_LoadingUpdater.ProgressPercentageUpdated -= UpdateLoadingProgress;

                m_DisposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Tells the runtime that no finalization is needed once Dispose has run.
            GC.SuppressFinalize(this);
        }
    }
}
