/*
 * Value converter that capitalises the first character of a string for one-way bindings;
 * ConvertBack always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace InTouch.App.Services.Converters
{
    public sealed class FirstLetterUppercaseConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Any non-string value, including null, converts to null.
            if (value is not String)
            {
                return null;
            }

            String? input = value as String;
            if (input!.Length == 0)
            {
                return input;
            }

            // ToUpper uses the current culture, not the culture argument. For example, "hello"
            // becomes "Hello" and the rest of the string is kept as it is.
            return input[0].ToString().ToUpper() + input[1..];
        }

        public object? ConvertBack(object? value, Type targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
