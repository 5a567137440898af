/*
 * Maps a value linearly from one range to another. It takes five doubles in this order: old min,
 * old max, new min, new max (or a center and a length), and the value. The value is clamped to the
 * old range first. Fewer than five values, or any of them not a double, gives UnsetValue.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Velnonor.Ux.Converters
{
    public class RescaleValueConverter : IMultiValueConverter
    {

        private enum Parameters
        {
            MinMaxRange,
            CenterAndLengthValues
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            object defaultReturn = DependencyProperty.UnsetValue;
            if (values == null || !values.Any())
            {
                return defaultReturn;
            }

            // Unlike the boolean converter, this parse is case-sensitive. Anything that does not
            // match falls back to MinMaxRange.
            if (!Enum.TryParse(parameter as string, out Parameters par))
            {
                par = Parameters.MinMaxRange;
            }

            if (values.Length < 5)
            {
                return defaultReturn;
            }


            for (var i = 0; i < 5; i++)
            {
                if (!(values[i] is double))
                {
                    return defaultReturn;
                }
            }



            var oldRangeMin = (double)values[0];
            var oldRangeMax = (double)values[1];
            var newRangeMin = (double)values[2];
            var newRangeMax = (double)values[3];
            var oldValue = (double)values[4];


            // Example: a center of 50 and a length of 20 give a new range of 40 to 60.
            if (par == Parameters.CenterAndLengthValues)
            {
                var center = newRangeMin;
                var length = newRangeMax;

                newRangeMin = center - length / 2.0;
                newRangeMax = center + length / 2.0;
            }

            if (oldValue > oldRangeMax)
            {
                oldValue = oldRangeMax;
            }
            if (oldValue < oldRangeMin)
            {
                oldValue = oldRangeMin;
            }


            // Example: old 0..10, new 100..200 and value 4 give 100/10*4+100 = 140. A value of 15
            // is clamped to 10 and gives 200. Equal old min and max give NaN rather than an
            // exception.
            return (newRangeMax - newRangeMin) / (oldRangeMax - oldRangeMin) * (oldValue - oldRangeMin) + newRangeMin;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
