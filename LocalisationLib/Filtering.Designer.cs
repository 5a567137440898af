using System.Globalization;
using System.Resources;

namespace LocalisationLib
{
    /// <summary>
    ///   Names and labels of the point filters. Reads the strings of Filtering.resx.
    /// </summary>
    public class Filtering
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("LocalisationLib.Filtering", typeof(Filtering).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to Filter by deviation.
        /// </summary>
        public static string FILTER_BY_DEVIATION => ResourceManager.GetString("FILTER_BY_DEVIATION", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Filter by echo.
        /// </summary>
        public static string FILTER_BY_ECHO => ResourceManager.GetString("FILTER_BY_ECHO", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Filter by range.
        /// </summary>
        public static string FILTER_BY_RANGE => ResourceManager.GetString("FILTER_BY_RANGE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Filter by reflectance.
        /// </summary>
        public static string FILTER_BY_REFLECTANCE => ResourceManager.GetString("FILTER_BY_REFLECTANCE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Filter by scaled reflectance.
        /// </summary>
        public static string FILTER_BY_SCALED_REFLECTANCE => ResourceManager.GetString("FILTER_BY_SCALED_REFLECTANCE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Within standard deviations:.
        /// </summary>
        public static string STANDARD_DEV_WITHIN => ResourceManager.GetString("STANDARD_DEV_WITHIN", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Greater than.
        /// </summary>
        public static string THRESHOLD_GREATER_THAN => ResourceManager.GetString("THRESHOLD_GREATER_THAN", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Less than.
        /// </summary>
        public static string THRESHOLD_LESS_THAN => ResourceManager.GetString("THRESHOLD_LESS_THAN", Culture);
    }
}
