/*
 * Catalog entry for one app under license filtering: identity and version strings, a channel, and
 * related app names as strings.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;

using System.Collections.Generic;

public class AvailableAppPerLicenseResponse
{
    #region Properties

    public string Name { get; set; }

    public string Type { get; set; }

    public string FullVersion { get; set; }

    public string CommercialVersion { get; set; }

    public string SalesForceProductVersion { get; set; }

    public string Channel { get; set; }

    public IEnumerable<string> RelatedApps { get; set; }

    /// <summary>
    /// Held as free text, not as the LicenseStatusQuery enum used in the request.
    /// </summary>
    public string LicenseEntitlement { get; set; }

    #endregion
}
