/*
 * A one-way converter from a wireless SecurityType to its localized display text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.Converters
{
    public class SecurityTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-SecurityType input and unlisted enum values return DependencyProperty.UnsetValue
            // rather than an empty string. The binding then shows its FallbackValue or the
            // target's default.
            if (!(value is SecurityType securityType))
                return DependencyProperty.UnsetValue;

            switch (securityType)
            {
                case SecurityType.None:
                    return Properties.Resources.SecurityTypeNone;
                case SecurityType.IBSS:
                    return Properties.Resources.SecurityTypeIBSS;
                case SecurityType.WPA_PSK:
                    return Properties.Resources.SecurityTypeWpaPsk;
                case SecurityType.WPA_EAP:
                    return Properties.Resources.SecurityTypeWpaEap;
                case SecurityType.WPA2_PSK:
                    return Properties.Resources.SecurityTypeWpa2Psk;
                case SecurityType.WPA2_EAP:
                    return Properties.Resources.SecurityTypeWpa2Eap;
                default:
                    return DependencyProperty.UnsetValue;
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
