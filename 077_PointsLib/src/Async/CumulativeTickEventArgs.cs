/*
 * Carries a progress tick that, besides the activity text kept by the base tick arguments, reports
 * how many ticks are done and how many are expected in total.
 */
using System;

namespace PointsLib.Async
{
    public class CumulativeTickEventArgs : TickEventArgs
    {
        private readonly Int64 _current_ticks;
        private readonly Int64 _total_ticks;

        public Int64 CurrentTicks
        {
            get { return _current_ticks; }
        }

        public Int64 TotalTicks
        {
            get { return _total_ticks; }
        }

        /// <summary>
        /// Stores both counts as given, with no range check.
        /// </summary>
        public CumulativeTickEventArgs(string current_activity, Int64 current_ticks, Int64 total_ticks)
            : base(current_activity)
        {
            _current_ticks = current_ticks;
            _total_ticks = total_ticks;
        }
    }
}
