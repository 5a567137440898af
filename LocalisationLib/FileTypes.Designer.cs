using System.Globalization;
using System.Resources;

namespace LocalisationLib
{
    /// <summary>
    ///   Names of the point cloud file types. Reads the strings of FileTypes.resx.
    /// </summary>
    public class FileTypes
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("LocalisationLib.FileTypes", typeof(FileTypes).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to CSV laser file.
        /// </summary>
        public static string CSV_LASER_FILE => ResourceManager.GetString("CSV_LASER_FILE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Text laser file.
        /// </summary>
        public static string LASER_TXT_FILE => ResourceManager.GetString("LASER_TXT_FILE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to PLY laser file.
        /// </summary>
        public static string PLY_LASER_FILE => ResourceManager.GetString("PLY_LASER_FILE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to RIEGL RXP file.
        /// </summary>
        public static string RXP_FILE => ResourceManager.GetString("RXP_FILE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to S4B file.
        /// </summary>
        public static string S4B_FILE => ResourceManager.GetString("S4B_FILE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to 3DD file.
        /// </summary>
        public static string THREEDD_FILE => ResourceManager.GetString("THREEDD_FILE", Culture);

        /// <summary>
        ///   Looks up a localized string similar to 3DTC file.
        /// </summary>
        public static string THREEDTC_FILE => ResourceManager.GetString("THREEDTC_FILE", Culture);
    }
}
