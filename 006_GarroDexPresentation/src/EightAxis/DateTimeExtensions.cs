using System;

namespace GarroDex.Presentation.EightAxis
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Drops the part of the time below the given resolution in ticks (TimeSpan.TicksPerSecond
        /// keeps whole seconds); the kind is kept.
        /// </summary>
        public static DateTime Truncate(this DateTime dateTime, long resolutionInTicks)
        {
            return resolutionInTicks <= 0 ? dateTime : dateTime.AddTicks(-(dateTime.Ticks % resolutionInTicks));
        }
    }
}
