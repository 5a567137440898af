/*
 * Handles requests to switch an app to another build version. Each request is paired with the
 * latest catalog and translations. On the UI dispatcher it may ask the user to confirm before an
 * UpdateCommand with the request's values is sent. Requests that arrive before the catalog and
 * translations have both emitted are dropped by WithLatestFrom.
 */
using Flow.Reactive;
using Flow.Reactive.Sagas;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using InTouch.App.Prompts;
using InTouch.App.Services.Shell.Notifications;
using InTouch.DTO;
using Reactive.Bindings.Extensions;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Presentation.MainPage.Sagas;

internal class UpdateBuildVersionSaga : IDisposable, ISaga
{
    private readonly CompositeDisposable _composite = [];

    public UpdateBuildVersionSaga(IFlow flow, IPromptsManager promptsService)
    {
        flow.Listen<UpdateBuildVersionRequest>()
            .WithLatestFrom(flow.Query<Catalog.Streams.Catalog>(), (request, catalog) => (request, catalog))
            .WithLatestFrom(flow.Query<Translation.Streams.Translations>(),
                (payload, translations) => (payload.request, payload.catalog, translations))
            .ObserveOnUIDispatcher()
            .Select(payload =>
            {
                // Only an Unentitled target can trigger the prompt. Any other license status
                // proceeds at once.
                if (payload.request.LicenseStatus != LicenseStatus.Unentitled)
                    return (true, payload.request);

                var currentLicense = payload.catalog.GetData(payload.request.App).Current;
                // When the app's current license already has the same SalesForceProductVersion, no
                // warning is needed.
                if (currentLicense.SalesForceProductVersion == payload.request.SalesForceProductVersion)
                    return (true, payload.request);

                // A Yes/No warning with No as its default. Any answer other than Yes cancels the
                // update.
                var prompt =
                    promptsService.Warning(payload.translations.Resources["Prompt_UpdateToUnentitledVersion"],
                        true, PromptOption.No, PromptOptionSet.YesNo);

                if (prompt != PromptOption.Yes)
                    return (false, payload.request);

                return (true, payload.request);
            })
            .Where(payload => payload.Item1)
            .ObserveOnDispatcher()
            .ConcatSelect((payload) =>
                flow.Send(new UpdateCommand(payload.request.App, payload.request.Channel, payload.request.Version,
                    payload.request.CommercialVersion, payload.request.RelatedApps)))
            .Subscribe()
            .AddToDisposables(_composite);
    }


    public void Dispose()
    {
        _composite.Dispose();
    }
}
