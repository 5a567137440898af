using System.ComponentModel;
using GarroDex.Presentation.Converters;

namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Available WIFI password format for the GarroDexs with this network connection support.
    /// </summary>
    [TypeConverter(typeof(WifiPasswordFormatTypeConverter))]
    public enum WifiPasswordFormatType
    {
        /// <summary>
        /// The same characters string to type in the other devices.
        /// </summary>
        Ascii = 0,

        /// <summary>
        /// Hexadecimal format.
        /// </summary>
        Hex,

        // Names used by the files of a newer edition; appended, so existing values stay.
        ASCII = Ascii
    }
}
