using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using GarroDex.Presentation.DataModels;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    /// <summary>
    /// OTM10366: Represents a converter used to convert the LengthUnitEnum enumeration
    /// to a descriptive text string.
    /// </summary>
    public class LengthUnitEnumToTextConverter : EnumConverter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the LengthUnitEnumToTextConverter class.
        /// </summary>
        public LengthUnitEnumToTextConverter()
            : base(typeof(LengthUnitEnum))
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
            // Text cannot be converted back to a LengthUnitEnum.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overridden ConvertTo method.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
        {
            // Non-enum input gives an empty string, while an unknown member gives UnsetValue.
            if (!(value is LengthUnitEnum))
            {
                return string.Empty;
            }

            // Each LengthUnitEnum member must have a case here, or its display falls back to
            // UnsetValue.
            switch ((LengthUnitEnum)value)
            {
                case LengthUnitEnum.Millimeter:
                    return Resources.LengthUnitEnumMillimiterDesc;
                case LengthUnitEnum.Microns:
                    return Resources.LengthUnitEnumMicronsDesc;
                case LengthUnitEnum.Inch:
                    return Resources.LengthUnitEnumInchesDesc;
                case LengthUnitEnum.Thou:
                    return Resources.LengthUnitEnumThouDesc;
                default:
                    return DependencyProperty.UnsetValue;
            }
        }

        #endregion
    }
}
