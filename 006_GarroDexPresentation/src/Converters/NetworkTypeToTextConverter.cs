using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// OTM10366: Represents a converter used to convert between a
    /// NetworkType and a text description.
    /// </summary>
    public class NetworkTypeToTextConverter : EnumConverter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the NetworkTypeToTextConverter class.
        /// </summary>
        public NetworkTypeToTextConverter()
            : base(typeof(NetworkType))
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
            // Text cannot be converted back to a NetworkType.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overridden ConvertTo method.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
        {
            // Non-enum input gives UnsetValue so the binding's FallbackValue applies.
            if (!(value is NetworkType))
            {
                return DependencyProperty.UnsetValue;
            }

            // Only BlueTooth, Ethernet and Wireless have text; any other member gives UnsetValue.
            switch ((NetworkType)value)
            {
                case NetworkType.BlueTooth:
                    return Resources.NetworkTypeBluetooth;
                case NetworkType.Ethernet:
                    return Resources.NetworkTypeEthernet;
                case NetworkType.Wireless:
                    return Resources.NetworkTypeWireless;
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        #endregion
    }
}
