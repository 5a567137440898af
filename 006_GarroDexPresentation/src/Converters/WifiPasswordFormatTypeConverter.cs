/*
 * A TypeConverter that gives localized text for WifiPasswordFormatType values. Unlike
 * TriggerModeToTextConverter, it returns UnsetValue rather than an empty string for input it does
 * not recognize.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Converters
{
    public class WifiPasswordFormatTypeConverter : EnumConverter
    {
        public WifiPasswordFormatTypeConverter() : base(typeof(WifiPasswordFormatType))
        {
        }

        /// <summary>
        /// Converting from text or any other value to a format type always throws.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            throw new NotImplementedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            // The result is not a string for other input or unlisted formats, so callers that
            // expect text must handle DependencyProperty.UnsetValue.
            if (!(value is WifiPasswordFormatType formatType)) return DependencyProperty.UnsetValue;

            switch (formatType)
            {
                case WifiPasswordFormatType.ASCII:
                    return Properties.Resources.WifiPasswordFormatTypeAscii;
                case WifiPasswordFormatType.Hex:
                    return Properties.Resources.WifiPasswordFormatTypeHex;
                default:
                    return DependencyProperty.UnsetValue;
            }
        }
    }
}
