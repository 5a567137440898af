/*
 * Builds the toolbar's notices once from the message factory and wires two commands. Each command
 * sends a show-flyout command through the flow, carrying the view model its matching factory
 * provides. The commands and their subscriptions share one disposable group that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Flow.Reactive;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using InTouch.App.Services.Factories.Flyouts;
using InTouch.App.Services.Factories.Toolbar;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace InTouch.App.ViewModels;

/// <summary>
/// The main window's toolbar: its notices (offline, service down, refresh state) and the buttons that open
/// the settings and the system status flyouts.
/// </summary>
public sealed class ToolbarViewModel : IDisposable
{
    private readonly IFlow _flow;
    private readonly ISettingsViewModelFactory _settingsFactory;
    private readonly ISystemStatusViewModelFactory _systemStatusFactory;
    private readonly CompositeDisposable _properties = new();
    private bool _disposed;

    public IReadOnlyCollection<IToolBarMessage> Messages { get; }

    public ReactiveCommand SettingsCommand { get; }

    public ReactiveCommand SystemStatusCommand { get; }

    public ToolbarViewModel(IFlow flow, IToolbarMessageFactory messageFactory,
        ISettingsViewModelFactory settingsFactory, ISystemStatusViewModelFactory systemStatusFactory)
    {
        _flow = flow;
        _settingsFactory = settingsFactory;
        _systemStatusFactory = systemStatusFactory;

        // Called only here, so the collection is set once for the toolbar's lifetime.
        Messages = messageFactory.CreateAll();

        SettingsCommand = new ReactiveCommand().AddTo(_properties);
        // SelectMany runs DisplaySettings for every execution and merges the results, so
        // overlapping clicks each send their own command. The empty Subscribe is what keeps this
        // chain running.
        SettingsCommand.SelectMany(_ => DisplaySettings()).Subscribe().AddToDisposables(_properties);

        SystemStatusCommand = new ReactiveCommand().AddTo(_properties);
        SystemStatusCommand.SelectMany(_ => DisplaySystemStatus()).Subscribe().AddToDisposables(_properties);
    }

    /// <summary>
    /// Reads the factory's Settings again on each call, and can also be called directly without the
    /// command.
    /// </summary>
    public IObservable<Unit> DisplaySettings() => _flow.Send(new ShowSettingsFlyoutCommand(_settingsFactory.Settings));

    public IObservable<Unit> DisplaySystemStatus() => _flow.Send(new ShowSystemFlyoutCommand(_systemStatusFactory.SystemStatus));

    public void Dispose()
    {
        // The flag makes repeated calls no-ops.
        if (_disposed)
            return;

        _properties.Dispose();
        _disposed = true;
    }
}
