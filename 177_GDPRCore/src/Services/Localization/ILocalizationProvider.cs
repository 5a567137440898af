/*
 * Supplies the current location, whose Iso3 code drives the European customer check.
 */
namespace GDPR.Core.Services.Localization
{
    internal interface ILocalizationProvider
    {
        GeoLocationInfo CurrentLocation { get; }
    }
}
