/*
 * Rebuilds the tray context menu model whenever translations or InTouchState change. The two are
 * combined, and nothing happens while the translation resources are empty. Otherwise, five options
 * are built in a fixed order: update all, refresh, repair, collect support files, and quit. Each
 * option's label is taken from the resources, and its enabled flag comes from the current status.
 * The resulting list is stored in the TrayContextItems state, where
 * TrayIconContextMenuSynchronizer turns it into WPF menu items.
 */
using Flow.Reactive.Services;
using VELNONOR.Presentation.Controls.Symbols;
using VELNONOR.Shell;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using InTouch.App.Flow.Status.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Flow.Tray.Streams;
using InTouch.App.Commands;
using InTouch.App.Services.Shell.SystemTray;
using InTouch.ServiceMonitor.Monitor.Healing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using InTouch.Conventions;
using InTouch.Client.Clients;

namespace InTouch.App.Flow.Tray.Nanos
{
    internal sealed class TrayIconContextMenuItemsInitializer : QueryNano<Translations>
    {
        private readonly ITranslatedTrayContextOptionsFactory _translatedTrayContextOptionsFactory;

        public TrayIconContextMenuItemsInitializer(ITranslatedTrayContextOptionsFactory translatedTrayContextOptionsFactory)
        {
            _translatedTrayContextOptionsFactory = translatedTrayContextOptionsFactory;
        }

        /// <summary>
        /// Each emission yields a fresh list that replaces TrayContextItems.Values as a whole, so
        /// status changes such as going offline are reflected by rebuilding every option.
        /// </summary>
        public override IObservable<Unit> Connect()
            => QueryAndCombineQuery<InTouchState>()
                .Select(observer => (observer.Item1.Resources, observer.Item2))
                .Where(observer => observer.Resources.Any())
                .Select(observer => GetTranslatedOptions(observer.Resources, observer.Item2))
                .Update<IEnumerable<TranslatedTrayContextOption>, TrayContextItems>(this, (translatedItems, trayContextItems) =>
                {
                    trayContextItems.Values = translatedItems.ToList();
                });

        /// <summary>
        /// The resource dictionary must contain every key the options read; a missing key makes the
        /// indexer throw while the list is being built.
        /// </summary>
        private IEnumerable<TranslatedTrayContextOption> GetTranslatedOptions(IDictionary<string, string> resources, InTouchState inTouchState)
            => new TranslatedTrayContextOptions(
                _translatedTrayContextOptionsFactory,
                inTouchState,
                resources);
    }

    /// <summary>
    /// Builds the fixed menu option list in its constructor. Each property getter calls the factory
    /// again, so reading a property yields a new option rather than the one stored in the list.
    /// </summary>
    internal class TranslatedTrayContextOptions : List<TranslatedTrayContextOption>
    {
        private readonly ITranslatedTrayContextOptionsFactory _translatedTrayContextOptionsFactory;
        private readonly InTouchState _inTouchState;
        private readonly IDictionary<string, string> _resources;

        public TranslatedTrayContextOptions(
            ITranslatedTrayContextOptionsFactory translatedTrayContextOptionsFactory,
            InTouchState inTouchState,
            IDictionary<string, string> resources)
        {
            _translatedTrayContextOptionsFactory = translatedTrayContextOptionsFactory;
            _inTouchState = inTouchState;
            _resources = resources;

            // The fields are assigned above before the getters run here, because every getter
            // reads them; this order also fixes the order of the menu items.
            this.AddRange(new[]
            {
                UpdateAll,
                RefreshInTouch,
                RepairSystem,
                CollectSupportFiles,
                Quit
            });
        }

        /// <summary>
        /// Enabled only while Online and always visible. The client factory is resolved when the
        /// item is clicked, not when the menu is built.
        /// </summary>
        public TranslatedTrayContextOption UpdateAll
            => _translatedTrayContextOptionsFactory.CreateContextOption(
                _resources["Application_UpdateAllApplications"],
                container => () => container.GetInstance<IInTouchClientFactory>().GenerateSettingsClient().TriggerAllUpdates(),
                Symbol.SyncIcon,
                _inTouchState.Status == InTouchStatus.Online,
                container => true);

        /// <summary>
        /// Enabled only while Online. Visibility depends on the InDevelopment flag, which is read
        /// once, when the option is created.
        /// </summary>
        public TranslatedTrayContextOption RefreshInTouch
            => _translatedTrayContextOptionsFactory.CreateContextOption(
                _resources["Application_RefreshInTouch"],
                container => () => container.GetInstance<IInTouchClientFactory>().GenerateRefreshInTouchClient().RefreshInTouch(),
                Symbol.Refresh,
                _inTouchState.Status == InTouchStatus.Online,
                container => container.GetInstance<IApplicationEnvironment>().InDevelopment);

        /// <summary>
        /// Enabled in any status except Healing and ServiceDown; like refresh, it is visible only
        /// in a development environment.
        /// </summary>
        public TranslatedTrayContextOption RepairSystem
            => _translatedTrayContextOptionsFactory.CreateContextOption(
                _resources["Application_SystemHeal"],
                container => () => container.GetInstance<IHealingClient>().RegisterSystemHealingIntent(),
                Symbol.Repair,
                _inTouchState.Status != InTouchStatus.Healing && _inTouchState.Status != InTouchStatus.ServiceDown,
                container => container.GetInstance<IApplicationEnvironment>().InDevelopment);

        /// <summary>
        /// Always enabled and visible. Clicking sends ShowCollectSupportFilesCommand through the
        /// flow and subscribes only to start the send.
        /// </summary>
        public TranslatedTrayContextOption CollectSupportFiles
            => _translatedTrayContextOptionsFactory.CreateContextOption(
                _resources["CollectSupportFilesLabel"],
                container => () => container.GetInstance<global::Flow.Reactive.IFlow>().Send(new ShowCollectSupportFilesCommand()).Subscribe(),
                Symbol.RecordToMagnetic,
                true,
                _ => true);

        /// <summary>
        /// Always enabled and visible; shutdown goes through IWindowController.
        /// </summary>
        public TranslatedTrayContextOption Quit
            => _translatedTrayContextOptionsFactory.CreateContextOption(
                _resources["Application_Quit"],
                container => () => container.GetInstance<IWindowController>().ShutdownApplication(),
                Symbol.Cancel,
                true,
                _ => true);
    }

    /// <summary>
    /// Immutable menu option. Its Action is wrapped in an ActionCommand so it can be bound directly
    /// as a MenuItem.Command.
    /// </summary>
    internal class TranslatedTrayContextOption
    {
        public TranslatedTrayContextOption(string name, Action action, Symbol icon, bool enabled, bool isVisible)
        {
            Name = name;
            Action = new ActionCommand(action);
            Icon = icon;
            Enabled = enabled;
            IsVisible = isVisible;
        }

        public string Name { get; }

        public ActionCommand Action { get; }

        public Symbol Icon { get; }

        public bool Enabled { get; }

        public bool IsVisible { get; }
    }
}
