/*
 * Computes a pixel offset that places an element of elementSize at a data value along a horizontal
 * or vertical axis. It reads six doubles from a multi-binding plus an optional reverse flag, and
 * the string parameter picks the axis. A vertical axis is inverted by default, so larger values
 * sit nearer the top. The reverse flag flips either axis.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// Maps a graph value to a pixel offset along an axis of rangeMax pixels, centering an element
    /// of size elementSize.
    /// </summary>
    public class PositionScaleTransformationConverter : IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = DependencyProperty.UnsetValue;

            // The parameter must be the text "Horizontal" or "Vertical", matched case-sensitively.
            // A null or any other text returns UnsetValue.
            if (!Enum.TryParse((string)parameter, out Parameters param))
            {
                return ret;
            }

            if (values == null || !values.Any())
            {
                return ret;
            }

            if (values.Length < 6)
            {
                return ret;
            }

            // Each of the first six values must be a boxed double. An int or an unresolved
            // UnsetValue in any slot aborts the conversion with UnsetValue.
            for (int x = 0; x < 6; ++x)
            {
                if (values[x] is double) { continue; }
                return ret;
            }

            double rangeMax = (double)(values[0]);//targetActualLength

            double graphMin = (double)(values[1]);
            double graphMax = (double)(values[2]);

            // The usable travel is rangeMax minus size, and size/2 is added back. As a result, a
            // value at either end of the range centres the element size/2 pixels in from that
            // edge.
            double size = (double)(values[3]);//size
            
            double elementSize = (double)(values[4]);
            double graphValue = (double)(values[5]);

            bool isReversed = false;

            // A seventh value is optional. It may be a bool or text that bool.TryParse accepts,
            // such as "true". Any other type or text returns UnsetValue.
            if (values.Length > 6)
            {
                if (values[6] is string)
                {
                    if (!bool.TryParse((string)values[6], out isReversed))
                    {
                        return ret;
                    }
                }
                else
                {
                    if (!(values[6] is bool)) { return ret; } 

                    isReversed = (bool)values[6];
                }
            }          

            // Shifts the range so that it starts at zero.
            var offset = -graphMin;

            // After the shift graphMin is zero, so graphValue becomes a distance from the start of
            // the range. For example, a range of -50..50 with value 0 becomes 0..100 with value
            // 50.
            graphMin += offset;
            graphMax += offset;
            graphValue += offset;

            // The axis is inverted for a reversed horizontal axis or a non-reversed vertical axis.
            // The other two combinations grow the offset with the value.
            if (((param == Parameters.Horizontal) && (isReversed)) ||
                ((param == Parameters.Vertical) && (!isReversed)))
            {
              // Example: rangeMax 110, size 10, range 0..100, graphValue 25, elementSize 4 gives
              // 100 - 25 + 5 - 2 = 78.
              ret = (rangeMax - size) - (rangeMax - size) / (graphMax - graphMin) * graphValue + size / 2 - elementSize / 2;
            }
            else
            {
                // Same example, not inverted: 25 + 5 - 2 = 28. Equal graphMin and graphMax divide
                // by zero and give infinity or NaN.
                ret = ((rangeMax - size) * 1 / (graphMax - graphMin) * graphValue) + (size / 2) - (elementSize / 2);
            }

            // The result is a boxed double, or UnsetValue if any check above failed.
            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Enumerations

        private enum Parameters
        {
            Horizontal,
            Vertical
        }

        #endregion
    }
}
