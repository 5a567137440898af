using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// OTM11841: Represents a converter used to convert the enumeration that represents
    /// an elapsed time to a descriptive text string.
    /// </summary>
    public class ElapsedTimeRangeToTextConverter : EnumConverter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ElapsedTimeRangeToTextConverter class.
        /// </summary>
        public ElapsedTimeRangeToTextConverter()
            : base(typeof(ElapsedTimeRangeEnum))
        {
            // Do nothing.
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Overridden ConvertFrom method.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        {
            // Only enum-to-text is supported; parsing display text back into the enum is not.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overridden ConvertTo method. 
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
        {
            // Non-enum input yields UnsetValue rather than an empty string, letting the binding
            // use its fallback.
            if (!(value is ElapsedTimeRangeEnum))
            {
                return DependencyProperty.UnsetValue;
            }

            // Values outside the three listed ranges give UnsetValue, so the binding falls back to
            // its FallbackValue.
            switch ((ElapsedTimeRangeEnum)value)
            {
                case ElapsedTimeRangeEnum.LastFiveMinutes:
                    return Resources.ElapsedTimeRangeLastFiveMinutes;
                case ElapsedTimeRangeEnum.LastHalfAnHour:
                    return Resources.ElapsedTimeRangeLastHalfAnHour;
                case ElapsedTimeRangeEnum.LastTwentyFourHours:
                    return Resources.ElapsedTimeRangeLast24Hours;
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        #endregion
    }
}
