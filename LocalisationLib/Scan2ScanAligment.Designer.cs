using System.Globalization;
using System.Resources;

namespace LocalisationLib
{
    /// <summary>
    ///   Names of the scan-to-scan alignment methods. Reads the strings of Scan2ScanAligment.resx.
    /// </summary>
    public class Scan2ScanAligment
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("LocalisationLib.Scan2ScanAligment", typeof(Scan2ScanAligment).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string NONE => ResourceManager.GetString("NONE", Culture);
    }
}
