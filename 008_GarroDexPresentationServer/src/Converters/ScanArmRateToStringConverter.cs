/*
 * Converts ScanArmRate values into fraction text from 1/1 to 1/16, in one direction only. The
 * instance returns itself from ProvideValue so XAML can create it inline.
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
    public class ScanArmRateToStringConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-ScanArmRate value returns UnsetValue, so the binding uses its
            // fallback.
            if (!(value is ScanArmRate))
            {
                return DependencyProperty.UnsetValue;
            }

            switch ((ScanArmRate)value)
            {
                case ScanArmRate.One:
                    return "1/1";

                case ScanArmRate.OneHalf:
                    return "1/2";

                case ScanArmRate.OneFourth:
                    return "1/4";

                case ScanArmRate.OneEighth:
                    return "1/8";

                case ScanArmRate.OneSixteenth:
                    return "1/16";

                // Undefined numeric ScanArmRate values also return UnsetValue.
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Two-way bindings throw here, because text is not converted back.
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
