/*
 * Picks a status icon for a CompensationStatus from an assigned ResourceDictionary. Success maps
 * to "RoundSuccessIcon", and Invalid and Failed share "RoundInvalidIcon". Every other status, and
 * any input that is not a status, gives DependencyProperty.UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Converters
{
    public class CompensationStatusToImageConverter : IValueConverter
    {
        /// <summary>
        /// Must be assigned before a Success, Invalid or Failed value is converted, because those
        /// cases index it directly.
        /// </summary>
        public ResourceDictionary Resources { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = DependencyProperty.UnsetValue;

            if ((value is CompensationStatus) == false)
            {
                return result;
            }

            object compensationImage = null;
            CompensationStatus status = (CompensationStatus)value;

            // Evaluating and None match no case, so compensationImage stays null and the result is
            // UnsetValue.
            switch (status)
            {
                case CompensationStatus.Success:
                {
                    compensationImage = Resources["RoundSuccessIcon"];

                    break;
                }
                case CompensationStatus.Invalid:
                case CompensationStatus.Failed:
                {
                    compensationImage = Resources["RoundInvalidIcon"];

                    break;
                }
            }

            // A key missing from Resources also gives null, and so UnsetValue.
            return (compensationImage == null) ? result : compensationImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
