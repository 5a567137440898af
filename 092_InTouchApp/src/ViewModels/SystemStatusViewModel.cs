/*
 * Gathers what a system status flyout shows: an availability entry per monitor, translated section
 * labels, help and contact links, and the application version. It also exposes a command for
 * collecting support files and one for opening a help link. The monitor entries, label bindings,
 * version property and command binding are all registered with the shared Properties disposer, so
 * one Dispose call releases them together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using CommunityToolkit.Mvvm.Input;
using FlowTranslations = InTouch.App.Flow.Translation.Streams.Translations;
using InTouch.App.Configs;
using InTouch.App.Flow.Presentation.MainPage.Commands;
using InTouch.Conventions;
using InTouch.ServiceMonitor.Monitor;
using Reactive.Bindings;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using System.Reactive.Disposables;

namespace InTouch.App.ViewModels
{
    public class SystemStatusViewModel : IDisposable, global::InTouch.App.Flow.Presentation.MainPage.IFlyoutContent
    {
        private bool _disposed = false;

        public ReactiveProperty<string> SystemHealthLabel { get; set; }
        public IEnumerable<MonitorStatus> Monitors { get; }
        public ReactiveProperty<string> HelpLabel { get; set; }
        public ReactiveProperty<string> HelpReleaseNotesLabel { get; set; }
        public ReactiveProperty<string> HelpReleaseNotesUrl { get; set; }
        public ReactiveProperty<string> HelpTroubleshootingLabel { get; set; }
        public ReactiveProperty<string> ContactInformationUrl { get; set; }
        public ReactiveProperty<string> ContactInformationLabel { get; set; }
        public ReactiveProperty<string> HelpTroubleshootingUrl { get; set; }
        public ReactiveProperty<string> CollectSupportFilesLabel { get; set; }
        public ReactiveProperty<string> VersionLabel { get; set; }
        public ReadOnlyReactiveProperty<string> Version { get; }
        public ReactiveCommand ShowCollectSupportFilesCommand { get; }
        public RelayCommand<string> NavigateHelpUri { get; }

        private CompositeDisposable Properties { get; } = new CompositeDisposable();

        public SystemStatusViewModel(
            IFlow flow,
            IMonitor[] monitors,
            IApplicationEnvironment applicationEnvironment,
            HelpUrlsConfiguration helpUrls
            )
        {
            // Each remaining monitor becomes a MonitorStatus built from its source and
            // availability stream. ToList builds these entries once, so they are not rebuilt on
            // every enumeration.
            Monitors = monitors
                .Where(monitor => monitor is not InTouch.ServiceMonitor.Monitor.Healing.HealingMonitor)  // Исключаем мониторинг восстановления
                .Select(monitor => new MonitorStatus(monitor.Source, monitor.IsAvailable, flow, Properties)).ToList();

            // Each label is looked up by resource key through ResourceOrDefault on the flow's
            // Translations. Its binding is registered with Properties so it is released on
            // Dispose.
            SystemHealthLabel = flow
               .Bind((FlowTranslations translations) => translations.ResourceOrDefault("SystemInformation_Health"), Properties);
            VersionLabel = flow
               .Bind((FlowTranslations translations) => translations.ResourceOrDefault("SystemInformation_Version"), Properties);
            HelpLabel = flow
               .Bind((FlowTranslations translations) => translations.ResourceOrDefault("SystemInformation_Help"), Properties);
            HelpReleaseNotesLabel = flow
                .Bind((FlowTranslations translations) => translations.ResourceOrDefault("SystemInformation_Release_Notes"), Properties);
            ContactInformationLabel = flow
                .Bind((FlowTranslations translations) => translations.ResourceOrDefault("ContactInformation"), Properties);
            CollectSupportFilesLabel = flow
                .Bind((FlowTranslations translations) => translations.ResourceOrDefault("CollectSupportFilesLabel"), Properties);

            HelpTroubleshootingLabel = flow
                .Bind((FlowTranslations translations) => translations.ResourceOrDefault("SystemInformation_TroubleShooting"), Properties);


            // These link addresses are copied from the configuration once and are not changed
            // afterwards.
            ContactInformationUrl = new ReactiveProperty<string>(helpUrls.ContactInformation);
            HelpReleaseNotesUrl = new ReactiveProperty<string>(helpUrls.ReleaseNotes);

            // Only the External profile gets the external troubleshooting link. Every other
            // profile value uses the internal one.
            HelpTroubleshootingUrl = applicationEnvironment.Profile == InTouchProfile.External
                ? new ReactiveProperty<string>(helpUrls.ExternalTroubleshooting)
                : new ReactiveProperty<string>(helpUrls.InternalTroubleshooting);

            // The version is read once during construction. Observable.Return emits that single
            // value, and the read-only property holds it from then on.
            Version = Observable
                .Return(VersionParser.GetVersionFromAppPathOrFileInfo())
                .ToReadOnlyReactiveProperty()
                .DisposeOn(Properties);

            ShowCollectSupportFilesCommand = flow
                .BindCommand(x => new ShowCollectSupportFilesCommand(), Properties);

            // Opens the given URI through the shell, so the operating system's default handler for
            // it decides how it is opened. A null URI does nothing.
            NavigateHelpUri = new RelayCommand<string>((uri) =>
                {
                    if (uri == null) return;
                    ProcessStartInfo sInfo = new ProcessStartInfo(uri)
                    {
                        UseShellExecute = true,
                        Verb = "open",
                    };

                    _ = Process.Start(sInfo);
                }
            );
        }

        public void Dispose()
        {
            // Later calls return here, so the disposal steps run only once.
            if (_disposed)
                return;

            Properties?.Dispose();
            Version?.Dispose();

            _disposed = true;
        }
    }
}
