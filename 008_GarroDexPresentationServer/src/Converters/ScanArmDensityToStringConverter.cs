/*
 * Converts ScanArmDensity values into fraction text for display, in one direction only. It serves
 * as its own markup extension so XAML can create it inline.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using GarroDex.Presentation.Server.Interfaces;
using JetBrains.Annotations;

namespace GarroDex.Presentation.Server.Converters
{
    public class ScanArmDensityToStringConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other type, including null, returns UnsetValue, so the binding falls back to its
            // FallbackValue or default.
            if (!(value is ScanArmDensity))
            {
                return DependencyProperty.UnsetValue;
            }

            switch ((ScanArmDensity)value)
            {
                case ScanArmDensity.One:
                    return "1/1";

                case ScanArmDensity.OneHalf:
                    return "1/2";

                case ScanArmDensity.OneFourth:
                    return "1/4";

                case ScanArmDensity.OneEighth:
                    return "1/8";

                case ScanArmDensity.OneSixteenth:
                    return "1/16";

                // Numeric values outside the five named members also return UnsetValue.
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Text is never parsed back, so two-way bindings throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        [UsedImplicitly]
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
