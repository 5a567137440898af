/*
 * Event payload for progress ticks, carrying one activity text that is set at construction and
 * can't be changed.
 */
using System;

namespace PointsLib.Async
{
    public class TickEventArgs : EventArgs
    {
        private readonly string _current_activity;
        public string CurrentActivity { get { return _current_activity; } }
        public TickEventArgs(string current_activity)
        {
            _current_activity = current_activity;
        }
    }
}
