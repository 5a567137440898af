using System.ComponentModel;
using GarroDex.Presentation.Converters;

namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Indicate which kind of Trigger is being used with the device.
    /// </summary>
    [TypeConverter(typeof(TriggerModeToTextConverter))]
    public enum TriggerMode
    {
        /// <summary>
        /// Probe's double tap or the trigger finger is activated.
        /// </summary>
        Internal = 0,

        /// <summary>
        /// Use foot-switch or external trigger.
        /// </summary>
        External = 3,
    }
}
