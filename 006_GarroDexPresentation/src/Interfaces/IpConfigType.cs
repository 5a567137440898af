using GarroDex.Presentation.Converters;
using System.ComponentModel;

namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Identifies only the type of IP configuration provided for the network configuration
    /// </summary>
    [TypeConverter(typeof(IpConfigTypeConverter))]
    public enum IpConfigType
    {
        /// <summary>
        /// The TypeConverter on this enum supplies the display text for each mode.
        /// </summary>
        Static,
        Dhcp,
        Adhoc,

        // Names used by the files of a newer edition; appended, so existing values stay.
        ICT_STATIC = Static
    }
}
