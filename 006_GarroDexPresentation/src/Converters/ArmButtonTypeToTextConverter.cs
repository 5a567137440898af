/*
 * Turns an ArmButtonType value into its localized display text by overriding
 * EnumConverter.ConvertTo. Green and Red each map to a string from the application resources. Any
 * other value, or an object that is not an ArmButtonType, gives an empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using GarroDex.Presentation.Properties;
using GarroDex.Presentation.StateMachines;

namespace GarroDex.Presentation.Converters
{
    public class ArmButtonTypeToTextConverter : EnumConverter
    {
        public ArmButtonTypeToTextConverter()
            : base(typeof(ArmButtonType))
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            throw new NotImplementedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The destinationType argument is ignored, so the result is always a string.
            if (value is ArmButtonType == false)
                return string.Empty;

            switch ((ArmButtonType)value)
            {
                case ArmButtonType.Green:
                    return Resources.ArmButtonTypeGreen;
                case ArmButtonType.Red:
                    return Resources.ArmButtonTypeRed;
                // An enum value with no case here, such as one added later, shows as blank text.
                default:
                    return string.Empty;
            }
        }
    }
}
