namespace InTouch.DTO;

/// <summary>
/// A licence as the licensing service reports it.
/// </summary>
public enum LicenseStatus
{
    Unknown,
    NotFound,
    ProductLineNotFound,
    Active,
    Valid,
    Enabled,
    Entitled,
    Unentitled,
    Perpetual,
    Trial,
    TrialExpired,
    Expired,
    Degraded
}

/// <summary>
/// Where the service is in checking the user's licences.
/// </summary>
public enum CheckLicenseStatus
{
    Checking,
    License,
    // Names the service's checker and the app use for the two states above.
    IsChecking = Checking,
    Success = License,
    Finished = License
}

/// <summary>
/// A product version and the user's licences (by product line) for it, as the catalog is asked.
/// </summary>
public class SalesForceLicense
{
    public string SalesForceProductVersion { get; set; }
    public List<License> Licenses { get; set; } = new();
}

public class License
{
    public string Name { get; set; }
    public LicenseStatus Status { get; set; }
}

/// <summary>
/// A product line (flavour) and the product versions it covers.
/// </summary>
public class ProductLine
{
    public string Flavor { get; set; }
    public IEnumerable<string> SalesForceProductVersions { get; set; } = new List<string>();
}

public class ProductLines : List<ProductLine>
{
}
