using System;
using System.Diagnostics;

namespace GarviTor.General.Extensions
{
    /// <summary>
    /// Time helpers: elapsed-time messages and Unix-time conversions.
    /// </summary>
    public static class DateTimeExtensions
    {
        private static readonly DateTime s_UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// "label: hh:mm:ss.fff" for the time elapsed since the start time.
        /// </summary>
        public static string FormatProcessingTime(this DateTime startTime, string label)
        {
            return FormatProcessingTime(DateTime.Now - startTime, label);
        }

        public static string FormatProcessingTime(this TimeSpan elapsed, string label)
        {
            return $"{label}: {(int)elapsed.TotalHours:00}:{elapsed.Minutes:00}:{elapsed.Seconds:00}.{elapsed.Milliseconds:000}";
        }

        public static string FormatProcessingTime(this Stopwatch stopwatch, string label)
        {
            return FormatProcessingTime(stopwatch.Elapsed, label);
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC (a local time is converted to UTC first).
        /// </summary>
        public static double ToUnixSeconds(this DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - s_UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// The UTC time for a count of seconds since 1970-01-01 UTC.
        /// </summary>
        public static DateTime UTCFromUnixSeconds(this double unixSeconds)
        {
            return s_UnixEpoch.AddTicks((long)Math.Round(unixSeconds * TimeSpan.TicksPerSecond));
        }

        /// <summary>
        /// A count of seconds as a time span (to the tick), so times can be compared exactly.
        /// </summary>
        public static TimeSpan ToTimeSpan(this double seconds)
        {
            return TimeSpan.FromTicks((long)Math.Round(seconds * TimeSpan.TicksPerSecond));
        }
    }
}
