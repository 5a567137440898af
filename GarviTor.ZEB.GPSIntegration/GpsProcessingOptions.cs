using System.Collections.Generic;
using GarviTor.GPS;

namespace GarviTor.ZEB.GPSIntegration
{
    /// <summary>
    /// How the GPS data is read and which of it is used.
    /// </summary>
    public class GpsProcessingOptions
    {
        /// <summary>The names of the GPS file formats, as given on a command line.</summary>
        public static List<string> GpsDataTypeCommandLineSwitches => GpsDataTypeOptions.GpsDataTypeCommandLineSwitches;

        public GpsDataType GpsDataType { get; set; } = GpsDataType.TrimbleCatalyst;

        /// <summary>GPS positions with a larger accuracy value are not used; null uses all.</summary>
        public double? GpsAccuracyThreshold { get; set; }

        /// <summary>The EPSG code of the map coordinate system the trajectory is placed in.</summary>
        public int EpsgCode { get; set; }

        /// <summary>NMEA only: the ellipsoidal instead of the orthometric height.</summary>
        public bool UseEllipsoidalHeight { get; set; }

        /// <summary>Added to every GPS height when set.</summary>
        public double? AdditionalHeight { get; set; }
    }
}
