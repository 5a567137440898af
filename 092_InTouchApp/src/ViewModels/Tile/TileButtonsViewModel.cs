/*
 * Builds the nine action buttons of a catalog tile from one app stream and picks which of them is
 * the default. Every button receives the same app stream, a shared installed flag and the flow.
 * The constructor fixes the buttons' order in Buttons. Connect must be called afterwards to
 * connect each button and to start computing Default from the buttons' visibility and
 * executability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.ViewModels.Tile.Buttons;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using Reactive.Bindings;
using Flow.Rx.Extensions;

namespace InTouch.App.ViewModels.Tile;

public class TileButtonsViewModel : IDisposable
{
    public ReactiveProperty<IReadOnlyCollection<BaseTileButton>> Buttons { get; }

    public ReactiveProperty<BaseTileButton> Default { get; private set; }

    private readonly CompositeDisposable _properties = new CompositeDisposable();

    private bool _disposed;

    public TileButtonsViewModel(IObservable<Flow.Catalog.Streams.App> app, IFlow flow)
    {
        // Publish gives all buttons one shared subscription to the app stream. Nothing flows until
        // the Connect call at the end of the constructor, after every button has been given it.
        var isInstalled = app.Select(resume => resume.Staged != null).Publish();
        
        Rollback = new RollbackButton(app, isInstalled, flow);
        Update = new UpdateButton(app, isInstalled, flow);
        Run = new RunButton(app, isInstalled, flow);
        RollbackToEntitlement = new RollbackToEntitlementButton(app, isInstalled, flow);
        Install = new InstallButton(app, isInstalled, flow);
        Uninstall = new UninstallButton(app, isInstalled, flow);
        Switch = new SwitchButton(app, isInstalled, flow);
        Repair = new RepairButton(app, isInstalled, flow);
        RestartService = new RestartServiceButton(app, isInstalled, flow);

        // The array order is the priority order used when Default is chosen.
        Buttons = Observable.Return(new BaseTileButton[] { Rollback, Update, Run, RestartService, RollbackToEntitlement, Install, Switch, Uninstall, Repair })
            .Cast<IReadOnlyCollection<BaseTileButton>>()
            .ToReactiveProperty(_properties);
        
        isInstalled.Connect();
    }
    
    protected ReactiveProperty<bool> IsInstalled { get; set; }

    private RollbackButton Rollback { get; }
    
    private UpdateButton Update { get; }
    
    private RunButton Run { get; }
    
    private RollbackToEntitlementButton RollbackToEntitlement { get; }
    
    private InstallButton Install { get; }
    
    private UninstallButton Uninstall { get; }
    
    private SwitchButton Switch { get; }
    
    private RepairButton Repair { get; }
    
    private RestartServiceButton RestartService { get; }
   
    public void Connect()
    {
        Buttons
            .Take(1)
            .ToTask()
            .Result
            .ToList()
            .ForEach(button => button.Connect());

        // Any Visible or CanExecute change restarts a half-second throttle. Then the first button
        // in array order that is both visible and executable wins, or else the first visible one.
        // Example: if Rollback and Update are hidden, Run is visible but not executable, and
        // Install is visible and executable, the result is Install. If nothing is visible, the
        // null is dropped and Default keeps its last button.
        Default = Buttons
            .ConcatSelect(buttons => buttons
                .Select(button => button.Visible.Merge(button.CanExecute))
                .Merge()
                .Throttle(TimeSpan.FromSeconds(0.5))
                .Select(_ => buttons.FirstOrDefault(button => button.Visible.Value && button.CanExecute.Value) ?? buttons.FirstOrDefault(b => b.Visible.Value))
                .Where(button => button != null))
            .ToReactiveProperty(_properties);
    }
    
    public void Dispose()
    {
        // Repeated calls do nothing.
        if (_disposed) return;

        _properties?.Dispose();

        _disposed = true;
    }
}
