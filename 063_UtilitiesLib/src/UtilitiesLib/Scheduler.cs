using System;
using System.Timers;

namespace UtilitiesLib
{
    /// <summary>
    /// Runs a callback on a timer, either right away at a fixed interval or first at a daily time
    /// of day and then at the interval.
    /// </summary>
    public class Scheduler
    {
        public bool SchedulerOn
        {
            get
            {
                return m_SchedulerOn;
            }
        }

        public bool SchedulerExists { get; private set; }

        /// <summary>
        /// Time left until next method call
        /// </summary>
        public TimeSpan TimeLeft
        {
            get
            {
                if (m_StartingTimer != null && m_StartingTimer.Enabled)
                {
                    // While waiting for the first daily start, time left counts down to that start
                    // rather than to an interval.
                    return m_StartingTimerElapseDate - DateTime.Now;
                }
                // Example: 10 minute interval, last tick 4 minutes ago, gives 6 minutes left.
                return m_Interval - (DateTime.Now - m_PreviousIntervalEnd);
            }
        }

        /// <summary>
        /// Creates a scheduler object that calls the method parameter at each interval specified, starting at the startTime specified.
        /// </summary>
        /// <param name="startTime">The time at which the method should be called first</param>
        /// <param name="interval">The interval between method calls</param>
        /// <param name="method">The method to be called</param>
        public Scheduler(DateTime startTime, TimeSpan interval, Action method)
        {
            m_MainTimer = new Timer();
            m_Interval = interval;
            m_OnTimerElapsed = method;

            if (startTime != DateTime.MinValue)
            {
                // Only the time of day is kept; the date part of startTime is discarded.
                m_SchedulerStartTime = DateTime.Now.Date + startTime.TimeOfDay;
                m_StartingTimer = new Timer();
                m_StartingTimer.AutoReset = false;
                m_StartingTimer.Elapsed += OnStartTimeReached;
            }

            m_MainTimer.Elapsed += new ElapsedEventHandler((object o, ElapsedEventArgs ea) =>
            {
                // Recorded before the callback runs, so TimeLeft counts from the tick and not from
                // when the callback finishes.
                m_PreviousIntervalEnd = DateTime.Now;
                m_OnTimerElapsed();
            });

            // A zero or negative interval leaves the scheduler inert; Start then does nothing.
            if (interval.TotalMilliseconds <= 0)
            {
                SchedulerExists = false;
                return;
            }
            SchedulerExists = true;
            m_MainTimer.Interval = interval.TotalMilliseconds;
        }

        /// <summary>
        /// Creates a scheduler object that calls the method parameter at each interval specified.
        /// </summary>
        /// <param name="interval">The interval between method calls</param>
        /// <param name="method">The method to be called</param>
        public Scheduler(TimeSpan interval, Action method) : this(DateTime.MinValue, interval, method)
        {
        }

        /// <summary>
        /// Creates a scheduler object that calls the method parameter at each interval specified.
        /// </summary>
        /// <param name="intervalInMilliseconds">The interval between method calls</param>
        /// <param name="method">The method to be called</param>
        public Scheduler(double intervalInMilliseconds, Action method) : this(TimeSpan.FromMilliseconds(intervalInMilliseconds), method) { }

        /// <summary>
        /// Turns on the scheduler
        /// </summary>
        public void Start()
        {
            if (!m_SchedulerOn && SchedulerExists)
            {
                // Uses the stored start time, so UpdateStartTime takes effect on the next Start
                // call.
                if (m_SchedulerStartTime != DateTime.MinValue)
                {
                    DateTime now;
                    // Example: start time 09:00, now 10:30, so the first run is tomorrow at 09:00;
                    // at 08:00 it is today at 09:00.
                    if (DateTime.Now.TimeOfDay < m_SchedulerStartTime.TimeOfDay)
                    {
                        now = DateTime.Now;
                    }
                    else
                    {
                        now = DateTime.Now.AddDays(1);
                    }

                    m_StartingTimerElapseDate = now.Date + m_SchedulerStartTime.TimeOfDay;
                    TimeSpan startIn = m_StartingTimerElapseDate - DateTime.Now;
                    m_StartingTimer.Interval = startIn.TotalMilliseconds;

                    m_StartingTimer.Start();
                }
                else
                {
                    m_MainTimer.Start();
                    m_PreviousIntervalEnd = DateTime.Now;
                }

                m_SchedulerOn = true;
            }
        }

        private void OnStartTimeReached(object o, ElapsedEventArgs e)
        {
            m_PreviousIntervalEnd = DateTime.Now;
            // Main timer is started before the callback so the interval runs from the start time
            // and not from when the callback ends.
            m_MainTimer.Start();
            // The callback runs once at the start time itself, then again after each interval.
            m_OnTimerElapsed();
        }

        /// <summary>
        /// Turns off the scheduler
        /// </summary>
        public void Stop()
        {
            if (m_SchedulerOn)
            {
                if (m_StartingTimer != null)
                {
                    m_StartingTimer.Stop();
                }
                m_MainTimer.Stop();
                m_SchedulerOn = false;
            }
        }

        /// <summary>
        /// Turns the scheduler on if off and off if on
        /// </summary>
        public void ToggleScheduler()
        {
            if (m_SchedulerOn)
            {
                Stop();
                return;
            }
            Start();
        }

        /// <summary>
        /// Set a new interval for the schedule.
        /// </summary>
        /// <param name="interval">New method call interval</param>
        public void UpdateInterval(TimeSpan interval)
        {
            // Unlike the constructor, only exactly zero disables the scheduler here; a negative
            // value reaches Timer.Interval, which throws.
            if (interval.TotalMilliseconds == 0)
            {
                SchedulerExists = false;
                return;
            }
            SchedulerExists = true;
            m_MainTimer.Interval = interval.TotalMilliseconds;
            m_Interval = interval;
        }

        public void UpdateStartTime(DateTime startTime)
        {
            m_SchedulerStartTime = startTime;
            if (m_StartingTimer == null)
            {
                m_StartingTimer = new Timer();
                m_StartingTimer.AutoReset = false;
                m_StartingTimer.Elapsed += OnStartTimeReached;
            }
        }

        private bool m_SchedulerOn;
        private Timer m_MainTimer;
        private Timer m_StartingTimer;
        private TimeSpan m_Interval;
        private Action m_OnTimerElapsed;
        private DateTime m_PreviousIntervalEnd;
        private DateTime m_StartingTimerElapseDate;
        private DateTime m_SchedulerStartTime;
    }
}
