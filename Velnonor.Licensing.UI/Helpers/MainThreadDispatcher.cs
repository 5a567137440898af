using System;
using System.Windows.Threading;

namespace Velnonor.Licensing.UI.Helpers
{
    /// <summary>
    /// Runs view-model work on the UI thread once the main window's dispatcher is known.
    /// </summary>
    public interface IMainThreadDispatcher
    {
        void SetDispatcher(Dispatcher dispatcher);

        void RunAsync(Action action);
    }

    public class MainThreadDispatcher : IMainThreadDispatcher
    {
        private Dispatcher _dispatcher;

        public void SetDispatcher(Dispatcher dispatcher) => _dispatcher = dispatcher;

        /// <summary>
        /// Queues the action on the UI thread; before a dispatcher is set it runs at once.
        /// </summary>
        public void RunAsync(Action action)
        {
            if (_dispatcher == null)
            {
                action();
                return;
            }

            _dispatcher.InvokeAsync(action);
        }
    }
}
