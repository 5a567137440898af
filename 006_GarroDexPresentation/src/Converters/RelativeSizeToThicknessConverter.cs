/*
 * A multi-value converter that builds a Thickness by multiplying relative factors by sizes. With
 * six values, the first four are left, top, right and bottom factors and the last two are width
 * and height. With four values, a horizontal and a vertical factor are multiplied by width and
 * height and used for both opposite sides.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarroDex.Presentation.Converters
{
    public class RelativeSizeToThicknessConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 4 && values.Length != 6) return DependencyProperty.UnsetValue;

            double[] valuesList;
            try
            {
                // Every item must be a boxed double. An int or an unresolved
                // DependencyProperty.UnsetValue throws here and yields UnsetValue. Example: {0.1,
                // 0.05, 200, 100} gives Thickness(20, 5, 20, 5).
                valuesList = values.Cast<double>().ToArray();
            }
            catch (InvalidCastException)
            {
                return DependencyProperty.UnsetValue;
            }

            if (values.Length == 6)
                return new Thickness(
                    valuesList[0] * valuesList[4],
                    valuesList[1] * valuesList[5],
                    valuesList[2] * valuesList[4],
                    valuesList[3] * valuesList[5]);
            return new Thickness(
                valuesList[0] * valuesList[2],
                valuesList[1] * valuesList[3],
                valuesList[0] * valuesList[2],
                valuesList[1] * valuesList[3]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
