/*
 * Turns last-write changes to the settings file into a debounced stream of notifications. A
 * FileSystemWatcher on the settings folder, filtered to the file's name, starts raising events
 * once the stream is subscribed. With no settings folder the stream never fires.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace GDPR.Core.Services.Settings
{
    internal class GlobalSettingsMonitor : IGlobalSettingsMonitor
    {
        private readonly FileSystemWatcher _watcher;
        public IObservable<Unit> SettingsUpdated { get; }

        public GlobalSettingsMonitor(IConventionsProvider conventions)
        {
            // Also false when Directory is null. The watcher then stays unset, which Dispose
            // tolerates.
            if (conventions.Settings.Directory?.Exists != true)
            {
                SettingsUpdated = Observable.Never<Unit>();
                return;
            }

            _watcher = new FileSystemWatcher
            {
                NotifyFilter = NotifyFilters.LastWrite,
                Path = conventions.Settings.Directory.FullName,
                Filter = conventions.Settings.Name
            };

            // Observable.Return emits the watcher on subscription, so event raising is turned on
            // only when someone subscribes. Change events are filtered to the exact file path,
            // shared among subscribers through Publish and RefCount, and Switch forwards them.
            SettingsUpdated = Observable.Return(_watcher)
                .Select(watcher => (
                    watcher: watcher,
                    fileChanged: Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(h => watcher.Changed += h, h => watcher.Changed -= h)
                                           .Where(args => args.EventArgs.FullPath == conventions.Settings.FullName)
                                           .Throttle(TimeSpan.FromMilliseconds(250)) // Debouncing to ensure multiple events are collapsed into one
                                           .Select(_ => Unit.Default)
                                           .Publish()
                                           .RefCount()
                    )
                )
                .Do(tuple => tuple.watcher.EnableRaisingEvents = true)
                .Select(tuple => tuple.fileChanged)
                .Switch();
        }

        public void Dispose() => _watcher?.Dispose();
    }
}
