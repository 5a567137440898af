/*
 * Starts a refresh for each RefreshInTouchCommand. It clears the product-line step's error, sets
 * the status to RefreshingProductLines, fetches the available product lines from the data services
 * client and records the outcome. On success the status moves to RefreshingLicenses and an
 * AvailableProductLines event is published, the event type GEMALTOLicenseChecker listens to. On
 * failure the exception is logged and stored, and the status becomes HadError.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.DataServicesClient.Client;
using InTouch.DTO;
using InTouch.Logging;
using Velnonor.Logging;
using InTouch.Service.Flow.Store.Streams;
using InTouch.Workflows.Flow.Library.Commands;

namespace InTouch.Service.Flow.Store.Nanos;

internal class ProductLinesRequester : HandlerNano<RefreshInTouchCommand>
{
    private readonly IDataServicesClient _client;
    private readonly ILogger _logger;

    public ProductLinesRequester(IDataServicesClient client, ILogger logger)
    {
        _client = client;
        _logger = logger;
    }

    public override IObservable<Unit> Connect() =>
        Handle
            .Do(_ => { _logger.Debug("Refreshing Product Lines"); })
            .UpdateAnd(this, (RefreshInTouchCommand _, RefreshInTouchData streamData) =>
            {
                // Clearing the step's error up front stops an error from an earlier refresh from
                // showing while this one runs.
                streamData.ErrorByEachStep.AddOrUpdate(RefreshInTouchStatus.RefreshingProductLines, (Exception)null,
                    (_, _) => null);
                streamData.Status = RefreshInTouchStatus.RefreshingProductLines;
            })
            .ConcatSelect(_ => _client.GetAvailableProductLines().ToObservable()
                .Select(x => (((ProductLines)x), (Exception)null))
                .Catch((Exception e) =>
                {
                    // A failed request becomes a (null, exception) pair, so the command stream
                    // survives and the error still reaches the update below.
                    LogFormatters.LogServiceError(_logger,
                        "Error while requesting product lines for licenses refresh",
                        nameof(CatalogRequester),
                        e);
                    return Observable.Return<(ProductLines, Exception)>((null, e));
                }))
            .UpdateAnd(this, ((ProductLines, Exception) tuple, RefreshInTouchData streamData) =>
            {
                streamData.ErrorByEachStep.AddOrUpdate(RefreshInTouchStatus.RefreshingProductLines, tuple.Item2,
                    (_, _) => tuple.Item2);
                // A null result that came with no exception still sets RefreshingLicenses, but the
                // filter below passes only non-null product lines, so no event is published for
                // it.
                streamData.Status = tuple.Item2 == null
                    ? RefreshInTouchStatus.RefreshingLicenses
                    : RefreshInTouchStatus.HadError;
            })
            .Where(x => x.Item1 != null)
            .Notify(this, tuple => new AvailableProductLines(tuple.Item1));
}
