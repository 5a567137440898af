/*
 * Rebuilds the store catalog from license data on a timer, starting at once and then every 30
 * minutes. Each tick reads Query, keeps only results whose status is License and that hold at
 * least one key, and marks the Catalog step as running in the shared RefreshInTouchData. Licenses
 * are grouped by product version and sent to GetCatalogFilteredByLicense. The outcome sets the
 * step error, overall status and sync date, and only a non-null catalog is written to
 * CatalogRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Velnonor.Logging;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.DataServicesClient.Client;
using InTouch.DTO;
using InTouch.Logging;
using InTouch.Workflows.Flow.Licenses.Streams;
using InTouch.Service.Flow.Store.Streams;

namespace InTouch.Service.Flow.Store.Nanos;

internal class CatalogRequester : QueryNano<GEMALTOLicenses>
{
    /// <summary>
    /// Used as the Observable.Timer period; the due time is zero, so the first refresh does not
    /// wait this long.
    /// </summary>
    private readonly TimeSpan _catalogRefreshInterval = TimeSpan.FromMinutes(30);

    private readonly IDataServicesClient _client;
    private readonly Velnonor.Logging.ILogger _logger;

    public CatalogRequester(
        IDataServicesClient client,
        Velnonor.Logging.ILogger logger)
    {
        _client = client;
        _logger = logger;
    }

    /// <summary>
    /// Grouping example: flavor A with v1 and v2 licenses and flavor B with a v1 license give two
    /// SalesForceLicense entries, v1 holding A and B and v2 holding only A. Distinct keeps
    /// ToDictionary from seeing a version twice.
    /// </summary>
    public override IObservable<Unit> Connect() =>
        Observable.Timer(TimeSpan.Zero, _catalogRefreshInterval).SwitchSelect(_ =>
            Query
                .Do(gemaltoLicenses => _logger.Debug(
                    $"Catalog Refresh for License Status = {gemaltoLicenses.Status} and licenses {string.Join(",", gemaltoLicenses.GetAllKeys().ToList())}"))
                .Where(gemaltoLicenses => gemaltoLicenses.Status == CheckLicenseStatus.License)
                .Where(gemaltoLicenses => gemaltoLicenses.GetAllKeys().Any())
                .UpdateAnd<GEMALTOLicenses, RefreshInTouchData>(this,
                    (o, streamData) =>
                    {
                        // Clears any earlier Catalog error before the new request, so a past
                        // failure is not counted once this pass succeeds.
                        streamData.ErrorByEachStep.AddOrUpdate(RefreshInTouchStatus.Catalog, (Exception)null, (_, _) => null);
                        // Marks the Catalog step as in progress until the request's result sets
                        // Success or Error below.
                        streamData.Status = RefreshInTouchStatus.Catalog;
                    })
                .Do(_ => _logger.Debug("Refreshing Catalog"))
                .Select(gemaltoLicenseInfo =>
                    gemaltoLicenseInfo
                        .GetAllKeys()
                        .SelectMany(key => gemaltoLicenseInfo.GetData(key).Select(license => license.SalesforceProductVersion)) // select all the license versions
                        .Distinct() // create a unique list
                        .ToDictionary(
                            sfVersion => sfVersion, // create a dictionary with this values for the key
                            sfVersion => gemaltoLicenseInfo.GetAllKeys().Select(flavor =>
                                (flavor, licenseInfo: gemaltoLicenseInfo.GetData(flavor))).Select(licenseInfo => // for the value: for each flavor
                                    licenseInfo.licenseInfo.Where(license => license.SalesforceProductVersion == sfVersion).Select(license => // select all the license matching the key flavor
                                        (licenseInfo.flavor, license.Type)))) // return a tuple with flavor (Name) and type (status)
                        .Select<KeyValuePair<string, IEnumerable<IEnumerable<(string flavor, LicenseStatus type)>>>, SalesForceLicense>(
                            sfLicense => new SalesForceLicense // create a SalesForceLicense for each entry in the dictionary
                            {
                                SalesForceProductVersion =
                                    sfLicense
                                        .Key, // the key is the product version
                                Licenses = sfLicense.Value.SelectMany(licenses => licenses).Select(
                                    license => new License
                                    {
                                        Name = license.flavor,
                                        Status = license.type
                                    }).ToList(),
                            })
                        .ToList() // create a list of SalesForceLicense
                )
                .ConcatSelect(licenseInfo => _client
                    .GetCatalogFilteredByLicense(licenseInfo).ToObservable()
                    .Select(x => (catalog: x, error: (Exception)null)).Catch<(StoreCatalog? catalog, Exception error), Exception>(e =>
                    {
                        // The failure is caught inside ConcatSelect and turned into a value, so
                        // the timer stream keeps running and the status update below still runs.
                        _logger.LogServiceError(
                            "Error while requesting catalog with licenses",
                            nameof(CatalogRequester),
                            e);

                        // The null catalog is dropped by the Where filter further down, so
                        // CatalogRequest keeps its previous catalog after a failed request.
                        return Observable.Return((catalog: (StoreCatalog?)null, error: e));
                    })).UpdateAnd<(StoreCatalog? catalog, Exception error), RefreshInTouchData>(this,
                    (tuple, streamData) => {
                        // Stores this request's error, or null on success, under the Catalog step.
                        streamData.ErrorByEachStep.AddOrUpdate(RefreshInTouchStatus.Catalog, tuple.error,
                            (_, _) => tuple.error);
                        // Checks every step in ErrorByEachStep, so an error left by another step
                        // keeps the status at Error even when the catalog request succeeded.
                        if (streamData.ErrorByEachStep.Any(x => x.Value is not null))
                        {
                            streamData.Status = RefreshInTouchStatus.Error;
                        }
                        else
                        {
                            // The sync date moves forward only when no step holds an error.
                            streamData.LastSuccessfulSyncDate = DateTimeOffset.Now;
                            streamData.Status = RefreshInTouchStatus.Success;
                        }
                    })
                .Where(tuple => tuple.catalog is not null).Select(x => x.catalog)
                .Update<StoreCatalog, CatalogRequest>(this, (catalog, remote) => { remote.Catalog = catalog; })
        );
}
