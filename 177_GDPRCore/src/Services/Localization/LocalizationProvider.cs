/*
 * Reports the current user's geographic location through Win32 geo calls. The user's GeoID and
 * default LCID are fetched once and cached. Each read of CurrentLocation builds a new
 * GeoLocationInfo and queries each of its nine properties with a separate call.
 */
using System;
using System.Text;

namespace GDPR.Core.Services.Localization
{
    internal class LocalizationProvider : ILocalizationProvider
    {
        public GeoLocationInfo CurrentLocation => new GeoLocationInfo
        {
            Nation = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.Nation),
            Latitude = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.Latitude),
            Longitude = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.Longitude),
            Iso2 = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.Iso2),
            Iso3 = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.Iso3),
            Rfc1766 = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.Rfc1766),
            LcId = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.LcId),
            FriendlyName = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.FriendlyName),
            OfficialName = RetrieveGeoInfoProperty(this.GeoId, this.Lcid, GeoInfoProperties.OfficialName)
        };

        /// <summary>
        /// Both stay null until GeoId or Lcid is first read, then hold the value so later locations
        /// reuse the same identifiers without calling the API again.
        /// </summary>
        private int? _lazyGeoId;
        private int? _lazyLcid;

        private int GeoId => _lazyGeoId ?? (_lazyGeoId = Kernel32.GetUserGeoID(GeoClass.Nation)).Value;

        private int Lcid => _lazyLcid ?? (_lazyLcid = Kernel32.GetUserDefaultLCID()).Value;

        private static string RetrieveGeoInfoProperty(int geoId, int lcId, int geoTypeProperty)
        {
            // The text comes from a 100-character buffer that GetGeoInfo fills, and is trimmed of
            // surrounding whitespace.
            var sb = new StringBuilder(100);
            Kernel32.GetGeoInfo(geoId, geoTypeProperty, sb, sb.Capacity, lcId);
            return sb.ToString().Trim();
        }
    }
}
