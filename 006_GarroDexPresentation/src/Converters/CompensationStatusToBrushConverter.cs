using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// Colours a compensation status. Resources must be set before use, or the status cases throw.
    /// </summary>
    public class CompensationStatusToBrushConverter : IValueConverter
    {
        public ResourceDictionary Resources { get; set; }
        #region Constructors

        #endregion // Constructors

        #region IValueConverter Members

        /// <summary>
        /// Converts a CompensationStatus value into the brush used to display it:
        ///     red for failed or invalid, green for success and blue while evaluating.
        ///     A matching brush from Resources is used when present.
        /// </summary>
        /// <param name="value">Value to convert, a CompensationStatus Enum</param>
        /// <param name="targetType">Not Used</param>
        /// <param name="parameter">Not Used</param>
        /// <param name="culture">Not Used</param>
        /// <returns>The brush, UnsetValue for a non-status value, or DoNothing for other statuses</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value is CompensationStatus) == false)
            { return DependencyProperty.UnsetValue; }

            Brush result;
            switch ((CompensationStatus) value)
            {
                case CompensationStatus.Failed:
                case CompensationStatus.Invalid:
                    {
                        // Plain colour fallback, used when the dictionary has no themed brush
                        // under the key.
                        result = new SolidColorBrush(Colors.Red);
                        // If the entry exists but is not a Brush, the "as" cast gives null, not
                        // the fallback colour.
                        if (Resources.Contains("RedBrush")) { result = Resources["RedBrush"] as Brush; }
                        return result;
                    }
                case CompensationStatus.Success:
                    {
                        result = new SolidColorBrush(Colors.Green);
                        if (Resources.Contains("GreenBrush")) { result = Resources["GreenBrush"] as Brush; }
                        return result;
                    }
                case CompensationStatus.Evaluating:
                    {
                        result = new SolidColorBrush(Colors.Blue);
                        if (Resources.Contains("BlueBrush")) { result = Resources["BlueBrush"] as Brush; }
                        return result;
                    }
                default:
                    // DoNothing leaves the target's current brush in place for None and any other
                    // status.
                    return System.Windows.Data.Binding.DoNothing;
            }
        }

        /// <summary>
        /// Not used, throws NotImplementedException
        /// </summary>
        /// <param name="value">Not Used</param>
        /// <param name="targetType">Not Used</param>
        /// <param name="parameter">Not Used</param>
        /// <param name="culture">Not Used</param>
        /// <returns>n/a</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion // IValueConverter Members
    }
}
