/*
 * Turns Unix timestamps, given in whole seconds since the Unix epoch in UTC, into local DateTime
 * values.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GarroDex.Presentation.Helpers
{
    [ExcludeFromCodeCoverage]
    internal static class DateTimeHelper
    {
        internal static DateTime ConvertTimeStampInDateTime(int timeStamp)
        {
            var dateTime= new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dateTime = dateTime.AddSeconds(timeStamp);

            // Example: 3600 is one hour after the epoch in UTC, then shifted by the machine's time
            // zone offset.
            return dateTime.ToLocalTime();
        }
    }
}
