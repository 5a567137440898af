/*
 * Listens for library notifications, drops missing-library placeholders, and records on each app's
 * catalog entry whether its last operation attempt was corrupted. The attempt is stored only when
 * it is corrupted and null otherwise, so a later clean attempt clears the entry's corruption.
 */
using System.Reactive;
using InTouch.DTO;
using Flow.Reactive.Services;
using Services = Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams;
using InTouch.App.Flow.Catalog.Streams.Private;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Catalog.Nanos {
    internal class CorruptionScanner : EventListenerNano<LibraryInfo> {
        public override IObservable<Unit> Connect() {
            return Listen
                .Where(notification => notification is not MissingLibraryInfo)
                .Select(notification => notification.Info)
                // The service reports an app's last operation as LastAttempt; a corrupted one is the corruption.
                .Select(libInfo => (Name: libInfo.Name, Failure: libInfo.LastAttempt?.Status == InstallationStatus.Corrupted ? libInfo.LastAttempt : null))
                .Update<(string Name, OperationAttempt Failure), Streams.Catalog>(
                    this,
                    (app, catalog) => {
                        // Ensure creates the entry when the name is new, so there is one to modify
                        // here.
                        var viewModel = catalog.Ensure(app.Name);                        
                        viewModel.Corrupted = app.Failure;
                        catalog.UpdateOrInsert(app.Name, viewModel);
                    }
                );
        }
    }
}
