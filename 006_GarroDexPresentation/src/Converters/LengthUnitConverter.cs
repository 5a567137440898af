/*
 * Converts a millimetre length into a chosen unit and formats it with that unit's format string,
 * and converts edited values back to millimetres. Convert takes the length and the target unit as
 * a two-element multi-binding and stores the unit in _unitTo. ConvertBack reuses that stored unit,
 * so it depends on Convert having run on the same instance first.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.Helpers;

namespace GarroDex.Presentation.Converters
{
    public class LengthUnitConverter : DependencyObject, IMultiValueConverter
    {
        private LengthUnitEnum _unitTo;

        public object Convert(object?[]? value, Type targetType, object? parameter, CultureInfo culture)
        {
            object ret = DependencyProperty.UnsetValue;

            if (value == null || value.Length != 2)
            {
                return ret;
            }

            double millimeters;

            // The length may arrive as a double or as text, which is parsed with the current
            // culture. Any other type leaves the target unset.
            if (value[0] is double) { millimeters = (double)value[0]; }

            else if (value[0] is string)
            {
                if (!double.TryParse((string)value[0], out millimeters)) { return ret; }
            }

            else { return ret; }

            if (!(value[1] is LengthUnitEnum)) { return ret; }

            _unitTo = (LengthUnitEnum)(value[1]);

            // For example, 25.4 mm with an Inch unit converts to about 1 and is formatted with the
            // inch format string.
            return LengthUnitHelper.Convert(LengthUnitEnum.Millimeter, _unitTo, millimeters).ToString(LengthUnitHelper.GetUnitStringFormat(_unitTo));
        }

        public object?[] ConvertBack(object value, Type[] types, object parameter, CultureInfo culture)
        {
            object valNorm = DependencyProperty.UnsetValue;//back ground binding converter should be OneWay only.

            double unitValue;

            if (value is double) { unitValue = (double)value; }

            else if (value is string)
            {
                if (!double.TryParse((string)value, out unitValue))
                {
                    // When the input cannot be parsed, UnsetValue goes back for the length so the
                    // source keeps its value, and the unit is returned unchanged.
                    return new object[] { valNorm, _unitTo };
                }
            }
            else { return new object[] { valNorm, _unitTo }; }

            double mm = LengthUnitHelper.Convert(_unitTo, LengthUnitEnum.Millimeter, unitValue);

            return new object[] { mm, _unitTo };//back convert to mm
        }
    }
}
