/*
 * Keeps the main page tiles in step with the catalog. On every catalog emission, the current app
 * keys are diffed against the keys already tracked. An AddTileCommand with a new TileViewModel is
 * sent for each new key, and a RemoveTileCommand for each key that disappeared.
 */
using Flow.Reactive;
using Flow.Reactive.Sagas;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using InTouch.App.Services.Factories.Tile;
using InTouch.App.Services.Shell.Notifications;
using InTouch.App.ViewModels.Tile;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Presentation.MainPage.Sagas;

internal class TileViewModelFactorySaga : IDisposable, ISaga
{
    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    public TileViewModelFactorySaga(
        IFlow flow,
        IPromptsManager promptsService,
        ITilePromptErrorMessageFactory promptErrorMessageFactory,
        ITilePromptErrorMessageTitleFactory promptErrorMessageTitleFactory,
        ITileErrorMessageTitleFactory errorMessageTitleFactory)
    {
        flow.Query<Catalog.Streams.Catalog>()
            .Select(tableData => tableData.GetAllKeys().ToList())
            .Scan((new List<Command>(), new List<string>()),
                (prev, cur) =>
                {
                    // For example, tracked [A, B] and current [B, C] give remove A, add C, and
                    // tracked [B, C].
                    var toRemove = prev.Item2.Where(c => cur.All(a => a != c)).ToList();
                    var removeCommands = toRemove.Select(r => new RemoveTileCommand(r));

                    var toAdd = cur.Where(c => !prev.Item2.Contains(c)).ToList();
                    var addCommands = toAdd.Select(n => new AddTileCommand(ToTileViewModel(n)));

                    var newAppsList = prev.Item2.Except(toRemove).ToList();
                    newAppsList.AddRange(toAdd);
                    // Adds are placed before removes, and SelectMany then sends each command on
                    // its own.
                    return (addCommands.Concat<Command>(removeCommands).ToList(), newAppsList);
                })
            .SelectMany(app => app.Item1)
            .ObserveOnDispatcher()
            .ConcatSelect(command => flow.Send(command))
            .Subscribe()
            .AddToDisposables(_disposables);
        return;

        // Captures the constructor's services so that every tile gets the same flow and prompt
        // factories.
        TileViewModel ToTileViewModel(string app)
        {
            return new(app, flow, promptsService, promptErrorMessageFactory, promptErrorMessageTitleFactory,
                errorMessageTitleFactory);
        }
    }

    public void Dispose()
    {
        _disposables?.Dispose();
    }
}
