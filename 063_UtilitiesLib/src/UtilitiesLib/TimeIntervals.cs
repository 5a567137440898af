using System;

using UtilitiesLib.Localisation;

namespace UtilitiesLib
{
    public static class TimeIntervals
    {
        public static Interval Second
        {
            get
            {
                // Each property builds a new Interval, so callers never share one instance.
                return new Interval(UIStrings.SECOND, TimeSpan.FromSeconds(1));
            }
        }

        public static Interval Minute
        {
            get
            {
                return new Interval(UIStrings.MINUTE, TimeSpan.FromMinutes(1));
            }
        }

        public static Interval Hour
        {
            get
            {
                return new Interval(UIStrings.HOUR, TimeSpan.FromHours(1));
            }
        }

        /// <summary>
        /// Interval for one day.
        /// </summary>
        public static Interval Day
        {
            get
            {
                return new Interval(UIStrings.DAY, TimeSpan.FromDays(1));
            }
        }

        /// <summary>
        /// Interval for one week. (7 Days)
        /// </summary>
        public static Interval Week
        {
            get
            {
                return new Interval(UIStrings.WEEK, TimeSpan.FromDays(7));
            }
        }

        /// <summary>
        /// Interval for one month.
        /// </summary>
        public static Interval Month
        {
            get
            {
                // Months and years vary in length, so these use calendar arithmetic instead of a
                // fixed TimeSpan; AddMonths clamps the day, for example 31 January plus one month
                // gives 28 or 29 February.
                return new Interval(UIStrings.MONTH, (date) => date.AddMonths(1), (date) => date.AddMonths(-1));
            }
        }

        /// <summary>
        /// Interval for one year.
        /// </summary>
        public static Interval Year
        {
            get
            {
                return new Interval(UIStrings.YEAR, (date) => date.AddYears(1), (date) => date.AddYears(-1));
            }
        }
    }

    /// <summary>
    /// Pairs a display label with functions that step a date forward and back by one unit.
    /// </summary>
    public class Interval
    {
        /// <summary>
        /// Stores a short string representing this interval
        /// </summary>
        public string Label { get; private set; }

        public Func<DateTime, DateTime> Increment { get; private set; }

        public Func<DateTime, DateTime> Decrement { get; private set; }

        /// <summary>
        /// Creates an Interval adding incrementally a Timespan
        /// </summary>
        /// <param name="label">
        /// Simple identifying label for this interval
        /// </param>
        /// <param name="interval">
        /// The interval the the Incrementing/Decrementing functions will add/subtract respectivly
        /// </param>
        public Interval(string label, TimeSpan interval)
        {
            Label = label;

            m_TimeInterval = interval;

            // A fixed span steps exactly, so one day from 23:00 lands on 23:00 the next day.
            Increment = (date) => date.Add(interval);
            Decrement = (date) => date.Add(-interval);
        }

        /// <summary>
        /// Creates an Interval overriding the default Incrementing/Decrementing functions
        /// </summary>
        /// <param name="label">
        /// Simple identifying label for this interval
        /// </param>
        /// <param name="incrementMethod">
        /// The function called when incrementing an instance of DateTime.
        /// </param>
        /// <param name="decrementMethod">
        /// The function called when decrementing an instance of DateTime.
        /// </param>
        public Interval(string label, Func<DateTime, DateTime> incrementMethod, Func<DateTime, DateTime> decrementMethod)
        {
            Label = label;

            Increment = incrementMethod;
            Decrement = decrementMethod;
        }

        private TimeSpan m_TimeInterval;
    }
}
