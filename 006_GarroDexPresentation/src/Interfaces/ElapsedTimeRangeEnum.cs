/*
 * Three elapsed time ranges, turned into display text by the attached TypeConverter.
 */
using GarroDex.Presentation.Converters;
using System.ComponentModel;

namespace GarroDex.Presentation.Interfaces
{
    [TypeConverter(typeof(ElapsedTimeRangeToTextConverter))]
    public enum ElapsedTimeRangeEnum
    {
        LastFiveMinutes,
        LastHalfAnHour,
        LastTwentyFourHours
    }
}
