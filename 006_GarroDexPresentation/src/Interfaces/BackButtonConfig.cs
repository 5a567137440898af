/*
 * Back button configuration choices; the TypeConverter attribute lets component-model consumers
 * turn each value into display text.
 */
using GarroDex.Presentation.Converters;
using System.ComponentModel;

namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Identifies back button configuration.
    /// </summary>
    [TypeConverter(typeof(BackButtonConfigToTextConverter))]
    public enum BackButtonConfig
    {
        Centers,
        RightMouseButton,
        CenterMouseButton,
        ApplicationSpecific
    }
}
