/*
 * A one-way converter from a WiFiAPEncryption value to its localized text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GarroDex.Interfaces;

namespace GarroDex.Presentation.Converters
{
    public class WiFiApEncryptionToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-WiFiAPEncryption input and unlisted values return DependencyProperty.UnsetValue,
            // so the binding uses its FallbackValue or the target's default.
            if (!(value is WiFiAPEncryption wifiApEncryptionType))
                return DependencyProperty.UnsetValue;

            switch (wifiApEncryptionType)
            {
                case WiFiAPEncryption.None:
                    return Properties.Resources.WiFiApEncrNone;
                // Plain TKIP maps to the WPA-PSK TKIP text, alongside WPA2_TKIP below.
                case WiFiAPEncryption.TKIP:
                    return Properties.Resources.WiFiApEncrWpaPskTkip;
                case WiFiAPEncryption.WPA_PSK_CCMP:
                    return Properties.Resources.WiFiApEncrWpaPskCcmp;
                case WiFiAPEncryption.WPA2_TKIP:
                    return Properties.Resources.WiFiApEncrWpa2PskTkip;
                case WiFiAPEncryption.WPA2_CCMP:
                    return Properties.Resources.WiFiApEncrWpa2PskCcmp;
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
