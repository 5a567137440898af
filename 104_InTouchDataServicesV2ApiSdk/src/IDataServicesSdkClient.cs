using InTouch.DataServicesV2.Api.Sdk.Apis;

namespace InTouch.DataServicesV2.Api.Sdk;

/// <summary>
/// Data Services SDK client that gets all the APIs
/// </summary>
public interface IDataServicesSdkClient
{
    /// <summary>
    /// App Manifest endpoint
    /// </summary>
    IAppManifestApi Manifest { get; }

    /// <summary>
    /// Authorization endpoint, returning the storage settings a client needs to download or upload
    /// files. Like the other endpoints except Monitor, its calls carry a bearer authorization
    /// header.
    /// </summary>
    IAuthorizationApi Authorization { get; }

    /// <summary>
    /// Build endpoint
    /// </summary>
    IBuildApi Build { get; }

    /// <summary>
    /// Catalog endpoint
    /// </summary>
    ICatalogApi Catalog { get; }

    /// <summary>
    /// Pre-Requisites endpoint
    /// </summary>
    IPreRequisitesApi PreRequisites { get; }

    /// <summary>
    /// Promotions endpoint
    /// </summary>
    IPromotionsApi Promotions { get; }

    /// <summary>
    /// Monitor endpoint
    /// </summary>
    IMonitorApi Monitor { get; }

    /// <summary>
    /// Licenses endpoint
    /// </summary>
    ILicensesApi Licenses { get; }
}
