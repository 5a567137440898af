/*
 * Picks a brush from CollectionOfBrushes by finding the first threshold in the semicolon-separated
 * Ranges that the input does not exceed. The thresholds are parsed once, on the first Convert
 * call, and cached, so later changes to Ranges or the brushes are not seen. A bad configuration
 * makes every call return UnsetValue.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Velnonor.Ux.Converters
{
    public class RangeToColorConverter : IValueConverter
    {
        /// <summary>
        /// Once set this stays set, because the configuration check runs only once.
        /// </summary>
        private bool _hasErrosOnConditions;

        bool _areConditionsCalculated;
        private double[] _ranges;

        public string Ranges { get; set; }

        public Array CollectionOfBrushes { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!_areConditionsCalculated)
            {
                CalculateConditions();
            }
            if (_hasErrosOnConditions)
            {
                return DependencyProperty.UnsetValue;
            }

            var doubleValue = value as double?;

            if (doubleValue == null || doubleValue.Value < 0)
            {
                return DependencyProperty.UnsetValue;
            }

            // Example: Ranges "10;20" with three brushes gives brush 0 for 5 and for 10, brush 1
            // for 15, and the last brush for 25.
            for (var i = 0; i < _ranges.Length; i++)
            {
                if (doubleValue <= _ranges[i])
                {
                    return CollectionOfBrushes.GetValue(i);
                }
            }

            return CollectionOfBrushes.GetValue(CollectionOfBrushes.Length - 1);
        }

        private void CalculateConditions()
        {
            _areConditionsCalculated = true;

            if (string.IsNullOrEmpty(Ranges) || CollectionOfBrushes == null)
            {
                _hasErrosOnConditions = true;
                return;
            }

            var ranges = Ranges.Split(';');

            // There must be exactly one more brush than there are thresholds; the extra brush is
            // for values above the last threshold.
            if (!ranges.Any() || CollectionOfBrushes.Length == 0 || CollectionOfBrushes.Length != ranges.Count() + 1)
            {
                _hasErrosOnConditions = true;
                return;
            }

            // Invariant culture makes "." the decimal separator whatever the UI culture is. An
            // entry that is not a number throws FormatException here.
            _ranges = ranges.Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

            // Thresholds must rise strictly; any equal or falling neighbour marks the
            // configuration invalid.
            if (_ranges.Where((t, i) => i < _ranges.Length - 1 && t >= _ranges[i + 1]).Any())
            {
                _hasErrosOnConditions = true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
