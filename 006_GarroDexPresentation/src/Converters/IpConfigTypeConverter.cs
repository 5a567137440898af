using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// Converter used to convert between the IpConfigType enumeration and a text description.
    /// </summary>
    public class IpConfigTypeConverter : EnumConverter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the IpConfigTypeConverter class.
        /// </summary>
        public IpConfigTypeConverter()
            : base(typeof(IpConfigType))
        {
        }

        #endregion

        #region Overridden methods

        /// <summary>  
        /// Overridden ConvertFrom method.  
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        {
            // Text cannot be converted back to an IpConfigType.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overridden ConvertTo method.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
        {
            // Non-enum input yields UnsetValue so the binding's FallbackValue is shown.
            if (!(value is IpConfigType))
            {
                return DependencyProperty.UnsetValue;
            }

            // Only Static, Dhcp and Adhoc have text; any other value, such as a newly added
            // member, gives UnsetValue.
            switch ((IpConfigType)value)
            {
                case IpConfigType.Static:
                    return Resources.IpConfigTypeStatic;
                case IpConfigType.Dhcp:
                    return Resources.IpConfigTypeDhcp;
                case IpConfigType.Adhoc:
                    return Resources.IpConfigTypeAdhoc;
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        #endregion
    }
}
