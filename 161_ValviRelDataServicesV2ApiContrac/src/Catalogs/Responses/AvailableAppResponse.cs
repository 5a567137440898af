 /*
  * Catalog entry for one available app: name, type, full and commercial versions, product version,
  * channel, related app names and resource files. Unlike AvailableAppPerLicenseResponse, it
  * carries Resources and has no license entitlement field.
  */
 namespace InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;

using System.Collections.Generic;

public class AvailableAppResponse
{
    #region Properties

    public string Name { get; set; }

    public string Type { get; set; }

    public string FullVersion { get; set; }

    public string CommercialVersion { get; set; }

    public string SalesForceProductVersion { get; set; }

    public IEnumerable<ResourceFileResponse> Resources { get; set; }

    public string Channel { get; set; }

    public IEnumerable<string> RelatedApps { get; set; }

    #endregion
}
