using System;

namespace PointsLib.Navigation
{
    /// <summary>
    /// A GPS time: whole weeks since the GPS epoch (6 January 1980) and seconds into the week.
    /// </summary>
    public class GPSTime
    {
        internal static readonly DateTime Epoch = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// GPS time runs ahead of UTC by the leap seconds added since the epoch (18 since 2017).
        /// </summary>
        internal const int LeapSeconds = 18;

        public int WeekCount { get; }

        public double SecondsOfWeek { get; }

        public GPSTime(int weekCount, double secondsOfWeek)
        {
            WeekCount = weekCount;
            SecondsOfWeek = secondsOfWeek;
        }

        public DateTime ToDateTimeUTC()
        {
            return Epoch.AddDays(7.0 * WeekCount).AddSeconds(SecondsOfWeek - LeapSeconds);
        }
    }

    public static class GPSTimeExtensions
    {
        /// <summary>
        /// The GPS time of a UTC date and time.
        /// </summary>
        public static GPSTime UTCToGPSTime(this DateTime utc)
        {
            double seconds = (utc.ToUniversalTime() - GPSTime.Epoch).TotalSeconds + GPSTime.LeapSeconds;
            int weeks = (int)Math.Floor(seconds / (7.0 * 24 * 3600));
            return new GPSTime(weeks, seconds - weeks * 7.0 * 24 * 3600);
        }
    }
}
