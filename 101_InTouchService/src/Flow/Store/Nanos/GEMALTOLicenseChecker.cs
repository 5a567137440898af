/*
 * Checks licenses for every product line announced in an AvailableProductLines event and publishes
 * the outcome to two stores. Each event first marks the GEMALTOLicenses state as checking. It then
 * queries the licensing client for all product lines concurrently on the default scheduler and
 * gathers the results into one list. That list drives two updates in order: RefreshInTouchData
 * records the first error under the licensing step and becomes DataReady or HadError, then
 * GEMALTOLicenses is marked finished and filled with the evaluations of the lines that had no
 * error. A failed query does not end the stream; it becomes an (info, exception) pair instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Velnonor.Licensing.InTouchClient;
using LicenseInfo = Velnonor.Licensing.InTouchClient.LicenseInfo;
using Velnonor.Logging;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.DTO;
using InTouch.Logging;
using InTouch.Service.Flow.Store.Streams;
using InTouch.Workflows.Flow.Licenses.Streams;

namespace InTouch.Service.Flow.Store.Nanos;

internal class GEMALTOLicenseChecker : EventListenerNano<AvailableProductLines>
{
    private readonly ILicenseInfoClient _client;
    private readonly ILogger _logger;

    public GEMALTOLicenseChecker(ILicenseInfoClient client, ILogger logger)
    {
        _client = client;
        _logger = logger;
    }

    public override IObservable<Unit> Connect() =>
        Listen
            .ConcatSelect(
                availableProductLines =>
                {
                    var checkingLicenseInitialState =
                        Observable.Return(Unit.Default)
                            .Update(this, (Unit _, GEMALTOLicenses licenses) =>
                             {
                                 licenses.Status = CheckLicenseStatus.IsChecking;
                             }).Do(_ => _logger.Debug("Checking licenses"));

                    // Started when the event is handled, so the logged duration covers the
                    // IsChecking update and every query until the combined list is emitted.
                    var stopWatch = new Stopwatch();
                    stopWatch.Start();
                    // Flavors are collected first, and each one is looked up again through the
                    // event's indexer to get its full ProductLine.
                    var productLines = availableProductLines.ProductLines.Select(p => p.Flavor).ToList();

                    // Builds one single-value sequence per product line;
                    // ObserveOn(Scheduler.Default) moves the blocking GetLicenseInfo call onto the
                    // thread pool, so the Merge below runs the queries side by side.
                    var check = productLines
                                    .Select(key => availableProductLines[key])
                                    .Select(productLine =>
                                                Observable.Return(Unit.Default)
                                                          .ObserveOn(Scheduler.Default)
                                                          .Select((Func<Unit, (ProductLine, LicenseInfo, Exception)>)(_ =>
                                                           {
                                                               var result = _client.GetLicenseInfo(productLine.Flavor,
                                                                   productLine.SalesForceProductVersions,
                                                                   _logger);

                                                               // A single NotFound entitlement marks the whole
                                                               // answer as failed: the result is still carried, but
                                                               // the attached exception later excludes it from the
                                                               // valid licenses and makes the refresh status
                                                               // HadError.
                                                               if (result.Licenses.Any(x =>
                                                                       x.Type == LicenseEntitlementType.NotFound))
                                                               {
                                                                   var msg =
                                                                       new Exception(
                                                                           "Unable to get information from licensing service");
                                                                   return (productLine, result, msg);
                                                               }

                                                               return (productLine, result, default(Exception));
                                                           }))
                                                          .Catch<(ProductLine, LicenseInfo, Exception payload),
                                                              Exception>(e =>
                                                           {
                                                               // A thrown query is turned into a value instead of
                                                               // an error: the pair holds no ProductLine and a
                                                               // LicenseInfo with only the flavour set, so the
                                                               // other queries continue and the failure still
                                                               // appears in the final list.
                                                               LogFormatters.LogServiceError(_logger,
                                                                   "Error while license information to licensing package",
                                                                   nameof(GEMALTOLicenseChecker),
                                                                   e);
                                                               var data =
                                                                   ((ProductLine)null,
                                                                       new LicenseInfo
                                                                       {
                                                                           ProductFlavour = productLine?.Flavor,
                                                                       },
                                                                       e);
                                                               return Observable.Return(data);
                                                           })
                                                          .Do(LogLicenseQueryResult).Select(payload => (payload.Item2, payload.Item3)))
                                    .Merge()
                                    .Scan(new List<(LicenseInfo info, Exception ex)>(),
                                        (seed, cur) =>
                                        {
                                            // The seed list is created once per event and grows as
                                            // each query finishes, in completion order rather than
                                            // product-line order; TakeLast(1) keeps only the full
                                            // list, emitted after every query completes. With no
                                            // product lines nothing is emitted, so neither update
                                            // below runs for that event.
                                            seed.Add(cur);
                                            return seed;
                                        })
                                    .TakeLast(1).Do(_ => { stopWatch.Stop(); })
                                    .Do(_ => { _logger.Debug($"Checked licenses took {stopWatch.Elapsed}"); });

                    // The queries are chained after the initial update, so IsChecking is set
                    // before any lookup starts.
                    return checkingLicenseInitialState.ConcatSelect(_ => check);
                }).Select(a => a)
            .UpdateAnd(this,
                (List<(LicenseInfo info, Exception ex)> licenses, RefreshInTouchData streamData) =>
                {
                    // When no entry failed, FirstOrDefault returns a tuple with both members null,
                    // so the check below leaves exception null. Example: A ok, B failed with e1, C
                    // failed with e2 gives exception e1 and status HadError.
                    var errored = licenses.FirstOrDefault(x => x.ex != null);

                    Exception exception = null;

                    if (errored.info != null || errored.ex != default)
                        exception = errored.ex;

                    // Overwrites any earlier value for the licensing step, so a successful run
                    // clears an error left by a previous refresh.
                    streamData.ErrorByEachStep.AddOrUpdate(RefreshInTouchStatus.RefreshingLicenses, exception,
                        (_, _) => exception);
                    streamData.Status = exception == null
                        ? RefreshInTouchStatus.DataReady
                        : RefreshInTouchStatus.HadError;
                })
            .Update(this,
                (List<(LicenseInfo info, Exception ex)> licenses, GEMALTOLicenses gemalto) =>
                {
                    var validLicenses = licenses.Where(l => l.ex == null).Select(l => l.info).ToList();
                    gemalto.Status = CheckLicenseStatus.Finished;

                    // Infos with an empty Licenses list are skipped; each remaining one becomes
                    // its flavour paired with one evaluation per license, its type mapped through
                    // ToLicenseStatus.
                    var parsed = validLicenses.Where(l => l.Licenses.Any())
                                              .Select(licenseInfo =>
                                               {
                                                   var lines = licenseInfo.Licenses.Select(l => new LicenseEvaluation()
                                                   {
                                                       SalesforceProductVersion = l.SalesforceProductVersion,
                                                       Type = l.Type.ToLicenseStatus()
                                                   });

                                                   return (licenseInfo.ProductFlavour, lines);
                                               });

                    gemalto.UpdateMultiple(parsed.ToList());
                });

    /// <summary>
    /// Null-conditionals and empty fallbacks cover the failure pair, whose ProductLine is null and
    /// whose LicenseInfo may carry no licenses.
    /// </summary>
    private void LogLicenseQueryResult((ProductLine, LicenseInfo, Exception) payload)
    {
        _logger.Debug($"License Query Result ('{payload.Item1?.Flavor}': {string.Join(",", payload.Item1?.SalesForceProductVersions ?? Array.Empty<string>())}) => " +
                      $"Product Line: {payload.Item2?.ProductFlavour} | " +
                      $"Features: {string.Join(" ", payload.Item2?.Licenses?.Select(l => $"({l.SalesforceProductVersion}:{l.Type})") ?? Array.Empty<string>())}");
    }
}
