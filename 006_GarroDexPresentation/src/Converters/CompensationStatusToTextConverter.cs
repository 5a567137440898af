/*
 * Turns a CompensationStatus value into its localized status text for display.
 */
using System;

using System.Windows;
using System.Windows.Data;

using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    public class CompensationStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a status, null included, shows as empty text.
            if ((value is CompensationStatus) == false)
            {
                return string.Empty;
            }

            switch ((CompensationStatus)value)
            {
                case CompensationStatus.Failed:
                    return Resources.CompensationStatusFailed;

                case CompensationStatus.Success:
                    return Resources.CompensationStatusSuccess;

                case CompensationStatus.Invalid:
                    return Resources.CompensationStatusInvalid;

                case CompensationStatus.Evaluating:
                    return Resources.CompensationStatusEvaluating;

                // None is a known status with nothing to show, so it gives an empty string.
                case CompensationStatus.None:
                    return string.Empty;

                // An undefined enum value, such as one cast from an integer, gives UnsetValue, so
                // the binding uses its fallback instead of the empty string.
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
