/*
 * A TypeConverter, used through the TypeConverter API rather than as a binding Converter, that
 * gives localized text for TriggerMode values.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Converters
{
    public class TriggerModeToTextConverter : EnumConverter
    {
        public TriggerModeToTextConverter() : base(typeof(TriggerMode))
        {
        }

        /// <summary>
        /// Converting from text or any other value to a TriggerMode always throws.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// destinationType is ignored, and the result is always a string. Other input and unlisted
        /// modes give an empty string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            if (!(value is TriggerMode triggerMode))
                return string.Empty;

            switch (triggerMode)
            {
                case TriggerMode.Internal:
                    return Properties.Resources.HwConfigTriggerModeInternal;
                case TriggerMode.External:
                    return Properties.Resources.HwConfigTriggerModeExternal;
                default:
                    return string.Empty;
            }
        }
    }
}
