/*
 * Enumerations naming the supported GPS input formats and height references, with each value
 * carrying a short Description attribute text.
 */
using System.ComponentModel;

namespace GarviTor.GPS
{
    public enum GpsDataType
    {
        [Description("Catalyst")]
        TrimbleCatalyst,
        [Description("GGAGST")]
        NMEA_GGA_GST,
        [Description("GGA")]
        NMEA_GGA_Only,
        [Description("Topcon")]
        Topcon,
        [Description("Stonex")]
        Stonex
    }

    public enum GpsHeightType
    {
        [Description("Orthometric")]
        Orthometric,
        [Description("Ellipsoidal")]
        Ellipsoidal
    }
}
