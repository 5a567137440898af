using System.Globalization;
using System.Resources;

namespace LocalisationLib
{
    /// <summary>
    ///   Names and labels of the monitoring methods. Reads the strings of Monitoring.resx.
    /// </summary>
    public class Monitoring
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("LocalisationLib.Monitoring", typeof(Monitoring).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to Neighbourhood radius:.
        /// </summary>
        public static string NEIGHBOURHOOD_RADIUS => ResourceManager.GetString("NEIGHBOURHOOD_RADIUS", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Normal radius:.
        /// </summary>
        public static string NORMAL_RADIUS => ResourceManager.GetString("NORMAL_RADIUS", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Slope change detection (spatial tree).
        /// </summary>
        public static string SLOPE_SPATIAL_TREE_CHANGE_DETECTOR => ResourceManager.GetString("SLOPE_SPATIAL_TREE_CHANGE_DETECTOR", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Slope change detection (spatial tree, range-dependent radius).
        /// </summary>
        public static string SLOPE_SPATIAL_TREE_CHANGE_DETECTOR_WITH_FUNC => ResourceManager.GetString("SLOPE_SPATIAL_TREE_CHANGE_DETECTOR_WITH_FUNC", Culture);
    }
}
