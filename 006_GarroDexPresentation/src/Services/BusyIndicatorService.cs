/*
 * Counts open busy requests so that one indicator stays visible while any request is open, and
 * raises PropertyChanged only when the count moves between zero and one. Show and hide calls raise
 * and lower a shared counter under a one-slot SemaphoreSlim. The event is raised after the
 * semaphore is released. Each show should be paired with a hide.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GarroDex.Presentation.Services
{
    public class BusyIndicatorService : IBusyIndicatorService, INotifyPropertyChanged, IDisposable
    {
        public bool IsBusyIndicatorVisible
        {
            // Two shows and one hide leave the count at 1, so the indicator is still visible.
            get { return _numberRequests > 0; }
        }

        public async Task ShowBusyIndicatorAsync()
        {
            await IncreaseNumberOfRequests();
        }

        public async Task HideBusyIndicatorAsync()
        {
            await DecreaseNumberOfRequests();
        }

        /// <summary>
        /// Callers cannot await this async void wrapper, so the count may change after it returns.
        /// </summary>
        public async void ShowBusyIndicator()
        {
            await ShowBusyIndicatorAsync();
        }

        public async void HideBusyIndicator()
        {
            await HideBusyIndicatorAsync();
        }

        private async Task IncreaseNumberOfRequests()
        {
            await _lockAsync.WaitAsync();
            // This is read under the lock, so only the 0 to 1 step notifies.
            bool raisePropertyChanged = _numberRequests == 0;
            _numberRequests++;
            _lockAsync.Release();

            if (raisePropertyChanged)
            {
                OnPropertyChanged(nameof(IsBusyIndicatorVisible));
            }
        }

        private async Task DecreaseNumberOfRequests()
        {
            await _lockAsync.WaitAsync();
            bool raisePropertyChanged = false;
            // A hide at zero is ignored, so the count never goes negative and no event is raised.
            if (_numberRequests > 0)
            {
                raisePropertyChanged = _numberRequests == 1;
                _numberRequests--;
            }

            _lockAsync.Release();

            if (raisePropertyChanged)
            {
                OnPropertyChanged(nameof(IsBusyIndicatorVisible));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The local copy keeps a handler removed on another thread from causing a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDisposable Implementation

        public bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose managed state (managed objects).
                _lockAsync.Dispose();
            }
        }

        public void Dispose()
        {
            // Repeat calls return early, so the semaphore is disposed only once.
            if (Disposed)
            {
                return;
            }
            Disposed = true;

            // Call actual Dispose logic
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region

        private int _numberRequests;
        private readonly SemaphoreSlim _lockAsync = new SemaphoreSlim(1);

        #endregion
    }
}
