/*
 * A license name with the product-version strings linked to it, held as a string collection.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Licenses.Responses;

using System.Collections.Generic;

public class LicenseResponse
{
    #region Properties

    public string Name { get; set; }

    public IEnumerable<string> SalesForceProductVersions { get; set; }

    #endregion
}
