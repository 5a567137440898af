/*
 * Builds the list of applications that a bundle setup wizard page offers for install, update or
 * repair, and hands the user's picks back to the bundle session. Start picks a list generator by
 * the session's mode, sorts the choices by name, and hooks every choice so the page's completion
 * state follows whether any app is selected. Each generator also sets the page title as it is
 * called. Moving to the next page passes the names of the selected choices to the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Translations;
using Velnonor.Logging;
using InTouch.Bootstrap.Commands;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public class BundleAppsSelectorViewModel : WizardPage
{
    private readonly IBundleAppsManager _session;
    private readonly ILogger? _logger;
    private Translation _title;

    public override bool ShowNextButton { get; } = true;
    public override bool CanGoPrevious { get; }
    /// <summary>
    /// CanGoPrevious comes from the constructor, while CanCancel is never assigned here and so
    /// stays false.
    /// </summary>
    public override bool CanCancel { get; }
    /// <summary>
    /// The wizard invokes this when moving on, and it is where the selection is written to the
    /// session.
    /// </summary>
    public override Action? GoNext => StoreOnSessionSelectedOptions;

    public System.Collections.ObjectModel.ObservableCollection<AppChoice> Apps { get; } = new System.Collections.ObjectModel.ObservableCollection<AppChoice>();

    public Translation Title
    {
        get => _title;
        private set { _title = value; NotifyOfPropertyChange(); }
    }

    /// <summary>
    /// Read by each choice's change handler and at the end of Start to choose between
    /// NotifyCompletion and ResetCompletion.
    /// </summary>
    public bool AnyAppSelected => Apps.Any(a => a.Selected);

    public BundleAppsSelectorViewModel(ITranslationService translator, 
        IBundleAppsManager session, 
        ILogger? logger, 
        bool canGoPrevious) : base(translator)
    {
        _session = session;
        _logger = logger;
        CanGoPrevious = canGoPrevious;
    }

    public override void Start()
    {
        base.Start();
        // Clearing first means a second Start rebuilds the list instead of appending duplicates.
        this.Apps.Clear();

        // Each generator sets Title right away and returns a lazy query, which the ToList below
        // evaluates once. A mode other than these three throws.
        IEnumerable<AppChoice> apps = _session.Mode switch
        {
            SetupMode.Install => GenerateInstallAppsList(),
            SetupMode.Update => GenerateUpdateAppsList(),
            SetupMode.Repair => GenerateRepairAppsList(),
            _ => throw new ArgumentOutOfRangeException()
        };

        // Sorting by Name mixes enabled and disabled choices alphabetically, so the grouping built
        // by the generators does not survive into the displayed order.
        apps.OrderBy(a => a.Name).ToList().ForEach(a =>
        {
            // Any property change on a choice re-checks the whole list. Unchecking the last
            // selected app resets completion, and checking any app restores it.
            a.PropertyChanged += (sender, args) =>
            {
                if (!this.AnyAppSelected)
                {
                    this.ResetCompletion();
                }
                else
                {
                    this.NotifyCompletion();
                }
            };

            Apps.Add(a);
        });

        // This sets the initial state, because the handlers only fire on later changes. Choices
        // built as selected set Selected in their constructor, before any handler was attached.
        if (this.AnyAppSelected)
        {
            NotifyCompletion();
        }
        else
        {
            ResetCompletion();
        }
    }

    private IEnumerable<AppChoice> GenerateRepairAppsList()
    {
        var appNotInstalledResource = Translator.GetResource("BundleAppSelector_AppNotInstalled");
        var appOnDifferentVersionResource = Translator.GetResource("BundleAppSelector_AppOnDifferentVersion");

        Title = Translator.GetResource("BundleAppSelector_RepairTitle");
        // Example: Bundle.Apps {A, B, C}, repairable {A}, installable {C}. A is enabled and
        // preselected, B is disabled with the different-version tooltip, and C is disabled with
        // the not-installed tooltip. Contains relies on the apps' own equality.
        var appsNotOwnByBundle = _session.Bundle.Apps
            .Where(a => !_session.Bundle.AppsAvailableForRepair.Contains(a) && !_session.Bundle.AppsAvailableForInstall.Contains(a));

        return _session.Bundle.AppsAvailableForRepair
            .Select(a => new AppChoice(a.AppName, enable: true, selected: true, null))
            .Concat(appsNotOwnByBundle.Select(a => new AppChoice(a.AppName, enable: false, selected: false, appOnDifferentVersionResource)))
            .Concat(_session.Bundle.AppsAvailableForInstall.Select(a => new AppChoice(a.AppName, enable: false, selected: false, appNotInstalledResource)));
    }

    private IEnumerable<AppChoice> GenerateUpdateAppsList()
    {
        var appNotInstalledResource = Translator.GetResource("BundleAppSelector_AppNotInstalled");
        var appCanNotUpdateResource = Translator.GetResource("BundleAppSelector_AppCanNotUpdate");

        Title = Translator.GetResource("BundleAppSelector_UpdateTitle");
        // This follows the same split as repair. Bundle apps that can be neither updated nor
        // installed get the can-not-update tooltip.
        var appsNotOwnByBundle = _session.Bundle.Apps
            .Where(a => !_session.Bundle.AppsAvailableForUpdate.Contains(a) && !_session.Bundle.AppsAvailableForInstall.Contains(a));

        return _session.Bundle.AppsAvailableForUpdate
            .Select(a => new AppChoice(a.AppName, enable: true, selected: true, null))
            .Concat(appsNotOwnByBundle.Select(a => new AppChoice(a.AppName, enable: false, selected: false, appCanNotUpdateResource)))
            .Concat(_session.Bundle.AppsAvailableForInstall.Select(a => new AppChoice(a.AppName, enable: false, selected: false, appNotInstalledResource)));
    }

    private IEnumerable<AppChoice> GenerateInstallAppsList()
    {
        var appAlreadyInstalledResource = Translator.GetResource("BundleAppSelector_AppAlreadyInstalled");

        Title = Translator.GetResource("BundleAppSelector_InstallTitle");
        // Only installable apps can be chosen. Already installed ones are listed disabled and
        // unselected, with a tooltip giving the reason.
        return _session.Bundle.AppsAvailableForInstall.Select(a => new AppChoice(a.AppName, enable: true, selected: true, null))
            .Concat(_session.Bundle.AppsAlreadyInstalled.Select(a => new AppChoice(a.AppName, enable: false, selected: false, appAlreadyInstalledResource)));
    }

    private void StoreOnSessionSelectedOptions()
    {
        // Names come out in display order, sorted by name, and an empty list is passed on if
        // nothing is selected.
        var selectedApps = Apps
            .Where(a => a.Selected)
            .Select(a => a.Name)
            .ToList();
        
        _logger?.Debug($"Selected option {_session.Mode.GetType().Name} for applications: {string.Join(", ", selectedApps)}");
        
        _session.SelectApps(selectedApps);
    }
}

/// <summary>
/// One row in the selector. Name, Enable and DisableTooltip are fixed at construction; only
/// Selected can change and raise notifications.
/// </summary>
public class AppChoice : PropertyChangedBase
{
    public AppChoice(string name, bool enable, bool selected, Translation? disableTooltip)
    {
        Name = name;
        Enable = enable;
        Selected = selected;
        DisableTooltip = disableTooltip;
    }

    public string Name { get; }
    public bool Enable { get; }
    public Translation? DisableTooltip { get; }

    private bool _selected;
    public bool Selected
    {
        get => _selected;
        set
        {
            // Skipping equal values keeps the page's handler from re-running its completion check
            // when nothing changed.
            if (_selected == value)
            {
                return;
            }

            _selected = value;

            NotifyOfPropertyChange();
        }
    }
}
