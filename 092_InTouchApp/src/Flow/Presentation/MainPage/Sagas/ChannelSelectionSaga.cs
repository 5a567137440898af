/*
 * Turns each ChannelRequest into an installation. A channel picker is shown for the requested app,
 * and the chosen name and version are resolved to a license entry in the current catalog. Requests
 * flagged SelectGDPR must first be accepted in a consent dialog listing the license and its
 * related apps; all other requests go straight on. Both branches end in an InstallCommand sent
 * through the flow. The pipeline lives until Dispose releases its subscription.
 */
using Flow.Reactive;
using Flow.Reactive.Sagas;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using InTouch.App.Services.Dialogs;
using InTouch.DTO;
using Reactive.Bindings.Extensions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace InTouch.App.Flow.Presentation.MainPage.Sagas;

internal class ChannelSelectionSaga : IDisposable, ISaga
{
    private readonly CompositeDisposable _composite = [];

    public ChannelSelectionSaga(IFlow flow, IChannelSelector channelPicker, IUltimateCustomerExperienceDialog ucx)
    {
        // Publish().RefCount() lets the picker chain and the WithLatestFrom pairings read one
        // shared request stream.
        var request = flow.Listen<ChannelRequest>().Publish().RefCount();

        var licenseRequired = request.ObserveOnUIDispatcher()
            .Select(request => channelPicker.SelectChannelFor(request.App))
            .Merge()
            .ObserveOnDispatcher()
            .Where(selection => selection.Name != null && selection.Version != null)
            .Publish()
            .RefCount()
            .WithLatestFrom(request, (selection, request) => (selection, request))
            .ConcatSelect((payload) => flow.Query<Catalog.Streams.Catalog>()
                .Take(1)
                .Select(catalog => catalog.GetData(payload.request.App).AvailableVersions[payload.selection.Name]
                    .FirstOrDefault(v => v.BuildVersion == payload.selection.Version))
            )
            .Where(license => license is not null);

        // The consent dialog resolves to a bool. Only true passes the license on; declining drops
        // the install.
        var gdprLicenseRequired = licenseRequired.WithLatestFrom(request, (license, request) => (license, request))
            .Where(payload => payload.request.SelectGDPR)
            .ObserveOnUIDispatcher()
            .ConcatSelect((payload) => ucx
                .ShowFor(new[] { payload.license.Name }.Concat(payload.license.RelatedApps))
                .ToObservable()
                .ObserveOnDispatcher()
                .Where(choice => choice)
                .Select(_ => payload.license));

        // Requests without SelectGDPR install the resolved license directly.
        var regularLicenseRequired = licenseRequired
            .WithLatestFrom(request, (license, request) => (license, request))
            .Where(payload => !payload.request.SelectGDPR)
            .Select(payload => payload.license);

        gdprLicenseRequired.Merge(regularLicenseRequired)
            .ConcatSelect(selection =>
                flow.Send(new InstallCommand(selection.Name, selection.Channel, selection.BuildVersion,
                    selection.CommercialVersion, selection.RelatedApps)))
            .Subscribe()
            .AddToDisposables(_composite);
    }

    public void Dispose()
    {
        _composite.Dispose();
    }
}
