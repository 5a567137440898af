using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace GDPR.Core.Services.Localization
{
    /// <summary>
    /// Windows national-language calls that give the user's home location, and the countries whose
    /// customers fall under GDPR.
    /// </summary>
    internal static class Kernel32
    {
        /// <summary>
        /// ISO 3166-1 alpha-3 codes of the European Union and European Economic Area members and
        /// the United Kingdom.
        /// </summary>
        public static readonly IReadOnlyList<string> EuropeIso3Codes = new[]
        {
            "AUT", "BEL", "BGR", "HRV", "CYP", "CZE", "DNK", "EST", "FIN", "FRA", "DEU", "GRC", "HUN", "IRL",
            "ITA", "LVA", "LTU", "LUX", "MLT", "NLD", "POL", "PRT", "ROU", "SVK", "SVN", "ESP", "SWE",
            "ISL", "LIE", "NOR", "GBR"
        };

        [DllImport("kernel32.dll")]
        public static extern int GetUserGeoID(GeoClass geoClass);

        [DllImport("kernel32.dll")]
        public static extern int GetUserDefaultLCID();

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetGeoInfo(int location, int geoType, StringBuilder lpGeoData, int cchData, int langId);
    }
}
