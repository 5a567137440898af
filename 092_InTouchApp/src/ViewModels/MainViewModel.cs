/*
 * Builds the main window's state from the flow's streams, with each value exposed as a reactive
 * property for binding. The constructor wires flyout state and translated tooltips straight from
 * the FlyoutContent and Translations streams. It also derives the app catalog from tiles, the
 * search filter, filter options and install-state changes, and picks which blocking prompt to
 * show. Properties bound with the shared `_properties` container are released together by Dispose.
 * The two public methods only send a command or trigger the toolbar; their effects return through
 * the bound streams.
 */
namespace InTouch.App.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using global::Flow.Reactive;
using global::Flow.Rx.Extensions;
using global::Flow.Reactive.ReactiveProperty;
using Flow.Presentation.MainPage.Commands;
using Flow.Presentation.MainPage.Streams;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Services;
using Tile;
using Flow.Translation.Streams;
using Flow.Catalog.Streams.Private;

public sealed class MainViewModel : IDisposable
{
    private readonly IFlow _flow;
    private readonly CompositeDisposable _properties = new();
    /// <summary>
    /// Makes Dispose idempotent: a second call returns before touching `_properties`.
    /// </summary>
    private bool _disposed;

    public MainViewModel(IFlow flow, Metrics.IAppMetrics appMetrics, ToolbarViewModel toolbarViewModel,
        IEnumerable<IBlockingMessageViewModel> messagePrompts, SagasLauncher _)
    {
        Toolbar = toolbarViewModel;
        _flow = flow;
        CatalogLoadError = new ReactiveProperty<CatalogLoadingErrorViewModel>(new CatalogLoadingErrorViewModel(flow), ReactivePropertyMode.Default);
        var messagePromptList = messagePrompts.ToList();
        // Any prompt's IsVisible change re-scans the whole list. The inner Merge subscribes to the
        // prompt streams before the null source, so a prompt that reports visible on subscription
        // wins over null. Take(1) keeps only the first value, so the earliest visible prompt is
        // chosen, or null when none emits first.
        var blockingMessageViewModel = messagePromptList.Select(x => x.IsVisible)
            .Merge()
            .Select(_ => messagePromptList)
            .Select(prompts => prompts.Select(prompt => prompt.IsVisible.Select(isVisible => isVisible ? prompt : null))
                .Merge()
                .Where(prompt => prompt != null)
                .Merge(Observable.Return<IBlockingMessageViewModel>(null))
                .Take(1))
            .SwitchSelect(prompt => prompt);

        BlockingMessagePrompt = blockingMessageViewModel.ToReactiveProperty(mode: ReactivePropertyMode.Default);
        appMetrics.ReportApplicationStart();

        // The FlyoutContent bindings register in `_properties`, so they stop updating once the
        // view model is disposed.
        SettingsFlyoutContent = flow.Bind<SettingsViewModel, FlyoutContent>(t => t.Settings, _properties);
        HelpFlyoutContent = flow.Bind<SystemStatusViewModel, FlyoutContent>(t => t.Status, _properties);
        FlyoutOpened = flow.Bind<bool, FlyoutContent>(t => t.HasContent, _properties);
        IsSettingsFlyoutOpen = flow.Bind<bool, FlyoutContent>(t => t.Settings != null, _properties);
        IsHelpFlyoutOpen = flow.Bind<bool, FlyoutContent>(t => t.Status != null, _properties);

        // Anonymous types compare by member values, so this re-emits only when the filter or the
        // options value actually differs.
        var searchFilterAndOptions = flow.Query<AppsSearchFilter>()
            .CombineLatest(flow.Query<AppsFilterOptions>(), (searchFilter, filterOptions) => new { searchFilter, filterOptions })
            .DistinctUntilChanged();

        // Flattens the IsInstalled stream of every tile in each Tiles snapshot into one stream, so
        // any install-state change can re-trigger the catalog query.
        var listAppUpdates = flow.Query<Tiles>().Select(t => t.GetAllData().Select(x => x.InfoDisplay.IsInstalled)).SelectMany(x => x).Merge();

        // CombineLatest emits nothing until every source has emitted, so the catalog stays empty
        // until at least one tile's IsInstalled emits. A tile passes if the search is empty, its
        // name contains the search case-insensitively, or it is "InTouch". The Installed option
        // then drops uninstalled tiles. "InTouch" sorts first and the rest sort by name. Example:
        // with search "map" over "Notes", "Maps" and "InTouch", the result is InTouch, then Maps.
        var appsFilteredAndOrdered = flow.Query<Tiles>()
            .CombineLatest(searchFilterAndOptions, (tiles, filter) => new { tiles, filter })
            .CombineLatest(listAppUpdates, (tuple, _) => new { tuple.tiles, tuple.filter })
            .Select(tuple =>
                tuple.tiles.GetAllKeys()
                    .Select(key => tuple.tiles.GetData(key))
                    .Select(x => x)
                    .Where(key => string.IsNullOrEmpty(tuple.filter.searchFilter.Name) ||
                                  key.Name.IndexOf(tuple.filter.searchFilter.Name, System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                                  key.Name.Equals("InTouch"))
                    .Where(key =>
                        tuple.filter.filterOptions.FilterOptions != AppFilterOption.Installed ||
                        tuple.filter.filterOptions.FilterOptions == AppFilterOption.Installed && key.InfoDisplay.IsInstalled.Value)
                    .OrderBy(key => key.Name.Equals("InTouch") ? 0 : 1)
                    .ThenBy(key => key.Name)
                    .ToList());

        Catalog = appsFilteredAndOrdered
            .Select(x => (ICollection<TileViewModel>)x).ToReactiveProperty(_properties);
        // True only when there are zero tiles and the library reports a load failure; a failure
        // with tiles present stays hidden.
        IsLibraryLoadedErrorVisible = flow.Query<Tiles>()
            .Select(tiles => tiles.GetAllKeys().Count > 0)
            .CombineLatest(flow.Query<LibraryCatalogErrorData>().Select(libraryErrorNotification => libraryErrorNotification.IsFailedToLoad), (hasTiles, hasLibraryLoadError) => !hasTiles && hasLibraryLoadError)
            .ToReactiveProperty(_properties);
        // Missing resource keys fall back to an empty string rather than null.
        SearchBarPlaceholderText = flow.Bind<string, Translations>(t => t.ResourceOrDefault("SearchBarPlaceholderText", ""), _properties);
        WindowCloseTooltip = flow.Bind<string, Translations>(t => t.ResourceOrDefault("Window_CloseButton_Tooltip", ""), _properties);
        WindowMinimizeTooltip = flow.Bind<string, Translations>(t => t.ResourceOrDefault("Window_MinimizeButton_Tooltip", ""), _properties);
        WindowMaximizeTooltip = flow.Bind<string, Translations>(t => t.ResourceOrDefault("Window_MaximizeButton_Tooltip", ""), _properties);
        WindowRestoreTooltip = flow.Bind<string, Translations>(t => t.ResourceOrDefault("Window_RestoreButton_Tooltip", ""), _properties);
    }

    public ToolbarViewModel Toolbar { get; }
    public ReactiveProperty<IBlockingMessageViewModel> BlockingMessagePrompt { get; }

    /// <summary>
    /// Only sends the command; the flyout properties change when the flow publishes new
    /// FlyoutContent.
    /// </summary>
    public async Task CloseFlyout() => await _flow.Send(new CloseAllFlyoutsCommand());

    public ReactiveProperty<ICollection<TileViewModel>> Catalog { get; }
    public ReactiveProperty<bool> IsLibraryLoadedErrorVisible { get; }
    public ReactiveProperty<CatalogLoadingErrorViewModel> CatalogLoadError { get; }
    public ReactiveProperty<string> SearchBarPlaceholderText { get; }
    public ReactiveProperty<SettingsViewModel> SettingsFlyoutContent { get; }
    public ReactiveProperty<SystemStatusViewModel> HelpFlyoutContent { get; }
    public ReactiveProperty<bool> IsSettingsFlyoutOpen { get; }
    public ReactiveProperty<bool> IsHelpFlyoutOpen { get; }
    public ReactiveProperty<bool> FlyoutOpened { get; set; }
    public ReactiveProperty<string> WindowCloseTooltip { get; }
    public ReactiveProperty<string> WindowMinimizeTooltip { get; }
    public ReactiveProperty<string> WindowMaximizeTooltip { get; }
    public ReactiveProperty<string> WindowRestoreTooltip { get; }

    public void Dispose()
    {
        if (_disposed) return;

        _properties?.Dispose();
        _disposed = true;
    }

    /// <summary>
    /// Subscribes without keeping the returned subscription, so the toggle cannot be cancelled from
    /// here.
    /// </summary>
    public void ToggleInfoPanel() => Toolbar.DisplaySettings().Subscribe();
}
