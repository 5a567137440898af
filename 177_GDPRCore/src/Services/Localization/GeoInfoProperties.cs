namespace GDPR.Core.Services.Localization
{
    /// <summary>
    /// The geo types (SYSGEOTYPE) that GetGeoInfo is asked for.
    /// </summary>
    internal static class GeoInfoProperties
    {
        public const int Nation = 1;
        public const int Latitude = 2;
        public const int Longitude = 3;
        public const int Iso2 = 4;
        public const int Iso3 = 5;
        public const int Rfc1766 = 6;
        public const int LcId = 7;
        public const int FriendlyName = 8;
        public const int OfficialName = 9;
    }
}
