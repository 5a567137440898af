/*
 * Holds location details as plain strings; UserClassification reads Iso3 to decide whether the
 * customer is in Europe.
 */
namespace GDPR.Core.Services.Localization
{
    internal enum GeoClass
    {
        Nation = 16
    }

    internal struct GeoLocationInfo
    {
        public string Nation;
        public string Latitude;
        public string Longitude;
        public string Iso2;
        public string Iso3;
        public string Rfc1766;
        public string LcId;
        public string FriendlyName;
        public string OfficialName;
    }
}
