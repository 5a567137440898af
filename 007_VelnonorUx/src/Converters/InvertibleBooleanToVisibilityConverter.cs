/*
 * Turns a nullable boolean into a Visibility, treating null as false. The converter parameter
 * chooses whether the result is inverted, and whether the "off" result is Hidden, which keeps its
 * layout space, or Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velnonor.Ux.Converters
{
    public class InvertibleBooleanToVisibilityConverter : IValueConverter
    {
        private enum Parameters
        {
            Normal,
            Inverted,
            NormalAndFalseIsHidden,
            InvertedAndFalseIsHidden
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var boolValue = value as bool?;
            Parameters par = Parameters.Normal;
            // Parsing ignores case, so "invertedandfalseishidden" matches. A null or unknown
            // parameter makes TryParse fail and leaves par at the enum default, Normal.
            Enum.TryParse(parameter as string, true, out par);

            switch (par)
            {
                case Parameters.Inverted:
                    return boolValue == null || boolValue == false ? Visibility.Visible : Visibility.Collapsed;
                case Parameters.InvertedAndFalseIsHidden:
                    return boolValue == null || boolValue == false ? Visibility.Visible : Visibility.Hidden;
                case Parameters.NormalAndFalseIsHidden:
                    return boolValue != null && (bool)boolValue ? Visibility.Visible : Visibility.Hidden;
                default:
                    return boolValue != null && (bool)boolValue ? Visibility.Visible : Visibility.Collapsed;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion only goes one way, so a two-way binding through this converter throws.
            throw new NotImplementedException();
        }
    }
}
