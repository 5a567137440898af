using GarroDex.Presentation.Converters;
using System.ComponentModel;

namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Identifies differnet types of networks supported.
    /// </summary>
    [TypeConverter(typeof(NetworkTypeToTextConverter))]
    public enum NetworkType
    {
        /// <summary>
        /// Indicates a hard wired Ethernet network.
        /// </summary>
        Ethernet,

        /// <summary>
        /// Indicates a wireless network.
        /// </summary>
        Wireless,

        /// <summary>
        /// Third network type; labels come from NetworkTypeToTextConverter.
        /// </summary>
        BlueTooth
    }
}
