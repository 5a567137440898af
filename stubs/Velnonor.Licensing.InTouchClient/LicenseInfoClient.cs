// Stand-in for the licensing client (Velnonor.Licensing.InTouchClient) that asks the licensing
// service which Gemalto licence entitlements this machine holds per product line. The licensing
// service and its dongle are not here: every answer says that no licence is found.
using Velnonor.Logging;

namespace Velnonor.Licensing.InTouchClient;

public enum LicenseEntitlementType
{
    None,
    Trial,
    Unverified,
    NotFound
}

/// <summary>
/// The entitlement found for one Salesforce product version.
/// </summary>
public class LicenseEntitlement
{
    public string SalesforceProductVersion { get; set; }

    public LicenseEntitlementType Type { get; set; }
}

/// <summary>
/// The entitlements of one product line (flavour).
/// </summary>
public class LicenseInfo
{
    public string ProductFlavour { get; set; }

    public IReadOnlyCollection<LicenseEntitlement> Licenses { get; set; } = Array.Empty<LicenseEntitlement>();
}

public interface ILicenseInfoClient
{
    LicenseInfo GetLicenseInfo(string productFlavour, IEnumerable<string> salesForceProductVersions, ILogger logger);
}

public static class LicenseInfoClientFactory
{
    public static ILicenseInfoClient Client { get; } = new NoLicenceFoundClient();

    /// <summary>
    /// Answers NotFound for every version asked about.
    /// </summary>
    private class NoLicenceFoundClient : ILicenseInfoClient
    {
        public LicenseInfo GetLicenseInfo(string productFlavour, IEnumerable<string> salesForceProductVersions, ILogger logger)
        {
            logger?.Debug($"No licensing service here: no licence found for {productFlavour}");
            return new LicenseInfo
            {
                ProductFlavour = productFlavour,
                Licenses = (salesForceProductVersions ?? Enumerable.Empty<string>())
                    .Select(version => new LicenseEntitlement { SalesforceProductVersion = version, Type = LicenseEntitlementType.NotFound })
                    .ToList()
            };
        }
    }
}
