/*
 * Binding converter that shows an element when a value is false and collapses it when the value is
 * true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace InTouch.App.Services.Converters
{
    [Localizability(LocalizationCategory.NeverLocalize)]
    public sealed class InvertedBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            var input = false;
            if (value is bool b)
            {
                input = b;
            }
            else if (value is bool?)
            {
                bool? nullable = (bool?)value;
                input = nullable.HasValue ? nullable.Value : false;
            }

            // Any value that is not a true bool counts as false and gives Visible; this includes
            // null and other types. Only true gives Collapsed.
            return !input ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // The reverse mapping returns false for Visible, and true for Collapsed, Hidden or any
            // non-Visibility value.
            return !(value is Visibility && (Visibility)value == Visibility.Visible);
        }
    }
}
