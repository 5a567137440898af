/*
 * A cancellation flag backed by a manual-reset event. Cancel sets the event and then raises
 * Cancelled. IsCanceled polls the event without waiting, so it stays true once set.
 */
using System;
using System.Threading;

namespace InTouch.Bootstrap.Services.InstallSession
{
    internal class CancellationSource : ICancellationSource
    {
        public bool IsCanceled => Token.WaitOne(0);

        public event EventHandler? Cancelled;

        public void Cancel()
        {
            Token.Set();
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        private ManualResetEvent Token { get; }

        public CancellationSource()
        {
            Token = new ManualResetEvent(false);
        }
    }
}
