/*
 * Formats a DateTime binding value as local time for display, using a long or short format string
 * from application resources that the converter parameter selects. Any non-DateTime value returns
 * DateTimeNullString, and DateTime.MinValue returns DateTimeInvalidString. Both markers are
 * settable properties and stay null until they are assigned.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    public class DateTimeToStringConverter : IValueConverter
    {
        public string? DateTimeNullString { get; set; }
        public string? DateTimeInvalidString { get; set; }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is DateTime localTime) { }
            else
            {
                return DateTimeNullString;
            }

            if (localTime == DateTime.MinValue) // Return invalid marker for minimum.
            {
                return DateTimeInvalidString;
            }

            // A missing or unparsable parameter leaves param at its default of Long. The parse is
            // case-sensitive, so only the exact text "Short" picks the short format.
            Enum.TryParse(parameter as string, out Parameters param);

            string fmt;
            switch (param)
            {
                case Parameters.Short:
                    fmt = Resources.DateTimeShortFormatStr;
                    break;

                default:
                    fmt = Resources.DateTimeFormatStr;
                    break;
            }

            // ToLocalTime treats a value of Unspecified kind as UTC and leaves a value of Local
            // kind unchanged.
            return localTime.ToLocalTime().ToString(fmt);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal enum Parameters
        {
            Long,
            Short
        }
    }
}
