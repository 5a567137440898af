using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.General.Extensions
{
    /// <summary>
    /// Time helpers the trajectory code calls on DateTime values (beside DateTimeExtensions and
    /// CollectionExtensions, which hold the same operations for seconds as doubles).
    /// </summary>
    public static class DateTimeTrajectoryExtensions
    {
        /// <summary>
        /// The time since the Unix epoch, so it compares exactly with ToTimeSpan of Unix seconds.
        /// </summary>
        public static TimeSpan ToTimeSpan(this DateTime dateTime)
        {
            return dateTime - DateTime.UnixEpoch;
        }

        /// <summary>
        /// The gaps between consecutive times (one fewer than the times).
        /// </summary>
        public static IEnumerable<TimeSpan> Diff(this IEnumerable<DateTime> times)
        {
            return times.Zip(times.Skip(1), (earlier, later) => later - earlier);
        }
    }
}
