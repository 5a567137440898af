/*
 * Gathers the separate API clients behind one object so callers take a single dependency. The
 * container fills each client through the constructor when it resolves IDataServicesSdkClient.
 */
using InTouch.DataServicesV2.Api.Sdk.Apis;

namespace InTouch.DataServicesV2.Api.Sdk;

public class DataServicesSdkClient : IDataServicesSdkClient
{
    public IAppManifestApi Manifest { get; }

    public IAuthorizationApi Authorization { get; }

    /// <summary>
    /// Unlike the other properties, Build has a public setter, so it can be swapped after
    /// construction.
    /// </summary>
    public IBuildApi Build { get; set; }

    public ICatalogApi Catalog { get; }

    public IPreRequisitesApi PreRequisites { get; }

    public IPromotionsApi Promotions { get; }

    public IMonitorApi Monitor { get; }

    public ILicensesApi Licenses { get; }

    /// <summary>
    /// Each argument is stored as given, with no null checks.
    /// </summary>
    public DataServicesSdkClient(IAppManifestApi manifest,
        IAuthorizationApi authorization,
        IBuildApi build,
        ICatalogApi catalog,
        IPreRequisitesApi preRequisites,
        IPromotionsApi promotions,
        IMonitorApi monitor,
        ILicensesApi licenses)
    {
        Manifest = manifest;
        Authorization = authorization;
        Build = build;
        Catalog = catalog;
        PreRequisites = preRequisites;
        Promotions = promotions;
        Monitor = monitor;
        Licenses = licenses;
    }
}
