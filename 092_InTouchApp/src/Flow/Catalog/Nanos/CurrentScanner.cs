/*
 * Copies each library's current installation into its catalog entry's Staged slot. Missing-library
 * placeholders are dropped, and so are libraries whose current status is rollback or corrupted. A
 * library with no current installation counts as Unknown and passes through, which sets Staged to
 * null.
 */
using System.Reactive;
using InTouch.DTO;
using Flow.Reactive.Services;
using Services = Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Catalog.Streams.Private;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Catalog.Nanos {
    internal class CurrentScanner : EventListenerNano<LibraryInfo> {
        /// <summary>
        /// Returns a new instance on each read. Only its Unknown status is used, as the status
        /// assumed when a library has no current installation.
        /// </summary>
        public static Installation CurrentAttemptUnavailable => new() { Status = InstallationStatus.Unknown };

        public override IObservable<Unit> Connect() {
            return Listen
                .Where(notification => notification is not MissingLibraryInfo)
                .Select(notification => notification.Info)
                .Where(libInfo => (libInfo.Current?.Status ?? CurrentAttemptUnavailable.Status) is not (InstallationStatus.InstalledRollback or InstallationStatus.Corrupted))
                .Select(libInfo => (Name: libInfo.Name, Current: libInfo.Current))
                .Where(libInfo => libInfo.Name != null || libInfo.Current != null)
                .Update<(string Name, Installation Current), Streams.Catalog>(
                    this,
                    (app, catalog) => {
                        var viewModel = catalog.Ensure(app.Name);                        
                        viewModel.Staged = app.Current;
                        catalog.UpdateOrInsert(app.Name, viewModel);
                    }
                );
        }
    }
}
