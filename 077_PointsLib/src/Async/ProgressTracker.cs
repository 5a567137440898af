/*
 * Holds the name of the current activity and passes each tick given to OnTick on to any
 * TickReceived subscribers, with itself as the sender.
 */
using System;

namespace PointsLib.Async
{
    class ProgressTracker : INotifyProgressTick
    {
        private string _current_activity;

        #region INotifyProgressTick Members

        public event TickReceivedEventHandler TickReceived;

        public string CurrentActivity
        {
            get { return _current_activity; }
            set { _current_activity = value; }
        }

        public ProgressTracker()
        {
            // Starts as an empty string, so readers never get null before the first assignment.
            _current_activity = "";
        }
        /// <summary>
        /// Raises the TickReceived EventHandler delegates.
        /// </summary>
        /// <param name="te"></param>
        public virtual void OnTick(TickEventArgs te)
        {
            raiseEvent(te);
        }
        protected virtual void raiseEvent(TickEventArgs te)
        {
            // Raising only when a handler is attached avoids invoking a null delegate, which would
            // throw.
            if (TickReceived != null)
                TickReceived(this, te);
        }
        #endregion
    }
}
