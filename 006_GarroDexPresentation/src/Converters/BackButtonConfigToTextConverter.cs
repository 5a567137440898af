/*
 * Turns a BackButtonConfig value into localized text describing what the arm's back mouse button
 * does. It overrides EnumConverter.ConvertTo and maps each of the four known settings to its own
 * resource string.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.Converters
{
    public class BackButtonConfigToTextConverter : EnumConverter
    {
        public BackButtonConfigToTextConverter()
            : base(typeof(BackButtonConfig))
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            throw new NotImplementedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A value that is not a BackButtonConfig, null included, gives an empty string, not an
            // exception.
            if (value is BackButtonConfig == false)
                return string.Empty;

            // destinationType is not checked, so a string comes back whatever type was asked for.
            switch ((BackButtonConfig)value)
            {
                case BackButtonConfig.ApplicationSpecific:
                    return Resources.MouseBackButtonApplicationSpecific;

                case BackButtonConfig.CenterMouseButton:
                    return Resources.MouseBackButtonAsCenterMouseButton;

                case BackButtonConfig.Centers:
                    return Resources.MouseBackButtonCentersCursor;

                case BackButtonConfig.RightMouseButton:
                    return Resources.MouseBackButtonAsRightMouseButton;

                // Any BackButtonConfig value without a case here shows as blank text.
                default:
                    return string.Empty;
            }
        }
    }
}
