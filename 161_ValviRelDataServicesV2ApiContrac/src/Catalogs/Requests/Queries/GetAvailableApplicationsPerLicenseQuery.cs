/*
 * Three nested query types. The top level holds a channel filter string and product-version
 * groups, and each group holds license filters made of a name and a LicenseStatusQuery. One
 * request can therefore cover several product versions, each with its own license states.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Requests.Queries;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public class GetAvailableApplicationsPerLicenseQuery
{
    #region Properties

    public string ChannelsFilter { get; set; }

    public IEnumerable<SalesForceLicenseQuery> SalesForceLicenses { get; set; }

    #endregion
}

public class SalesForceLicenseQuery
{
    #region Properties

    public string SalesForceProductVersion { get; set; }

    public IEnumerable<LicenseFilterQuery> Licenses { get; set; }

    #endregion
}

public class LicenseFilterQuery
{
    #region Properties

    public string Name { get; set; }

    /// <summary>
    /// Status is read and written by member name, such as "Entitled"; the converter also accepts
    /// integer values by default.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public LicenseStatusQuery Status { get; set; }

    #endregion
}
