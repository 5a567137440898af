using System.ComponentModel;
using GarroDex.Presentation.Converters;

namespace GarroDex.Presentation.StateMachines
{
    /// <summary>
    /// Type of the button on the device.
    /// </summary>
    [TypeConverter(typeof(ArmButtonTypeToTextConverter))]
    public enum ArmButtonType
    {
        /// <summary>
        /// Green button (probe or trigger).
        /// </summary>
        Green = 0,
        /// <summary>
        /// Red button (body or guidance).
        /// </summary>
        Red = 1,
    }
}
