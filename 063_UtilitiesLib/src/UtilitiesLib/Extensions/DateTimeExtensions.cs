/*
 * Rounds a DateTime to a whole multiple of a TimeSpan by integer division on ticks, and converts
 * dates to Unix seconds through DateTimeOffset.
 */
using System;

namespace UtilitiesLib.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime RoundUp(this DateTime dt, TimeSpan d)
        {
            // Adding d.Ticks - 1 before dividing makes this a ceiling, so 10:07 rounded up by 15
            // minutes gives 10:15.
            return new DateTime((dt.Ticks + d.Ticks - 1) / d.Ticks * d.Ticks);
        }

        public static DateTime RoundDown(this DateTime dt, TimeSpan d)
        {
            return new DateTime(dt.Ticks / d.Ticks * d.Ticks);
        }

        public static long ToUnixTimeSeconds(this DateTime date)
        {
            return new DateTimeOffset(date).ToUnixTimeSeconds();
        }
        public static long ToUnixTimeSeconds(this DateTime? date)
        {
            return ToUnixTimeSeconds(date.Value);
        }
    }
}
