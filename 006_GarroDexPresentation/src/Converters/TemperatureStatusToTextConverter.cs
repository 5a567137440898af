/*
 * A one-way converter from TemperatureStatus to localized status text. Null, other types and
 * unlisted values all produce an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Converters
{
    public class TemperatureStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TemperatureStatus temperatureStatus))
                return string.Empty;

            switch (temperatureStatus)
            {
                case TemperatureStatus.Sampling:
                    return Properties.Resources.TemperatureStatusSampling;
                case TemperatureStatus.Stable:
                    return Properties.Resources.TemperatureStatusStable;
                case TemperatureStatus.Unstable:
                    return Properties.Resources.TemperatureStatusUnstable;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Throws, so only one-way bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
