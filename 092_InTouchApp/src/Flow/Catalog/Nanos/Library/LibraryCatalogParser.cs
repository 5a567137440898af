/*
 * Compares each incoming library catalog with the previous result and publishes every resulting
 * LibraryInfo separately. Apps dropped from the catalog appear as MissingLibraryInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams.Private;
using InTouch.DTO;
using InTouch.FilesManagement;

namespace InTouch.App.Flow.Catalog.Nanos.Library
{
    public class LibraryCatalogParser : EventListenerNano<LibraryCatalogNotification>
    {
        public override IObservable<Unit> Connect() =>
            Listen
                .Select(notification => notification.Catalog)                
                .Scan(new List<LibraryInfo>(), (prev, cur) =>
                {
                    // Dropping last round's missing markers means a removed app is reported once,
                    // and counts as new if it returns.
                    var previousAvailableApps = prev.Where(a => a is not MissingLibraryInfo).ToList();
                    var newApps = cur
                        .Where(app => previousAvailableApps.All(a => a.App != app.Name))
                        .Select(a => new LibraryInfo(a))
                        .ToList();

                    var removedApps = previousAvailableApps
                        .Where(app => cur.All(a => a.Name != app.App))
                        .Select(a => new MissingLibraryInfo(a.App))
                        .ToList();
                    // Removed names never occur in cur, so this keeps the apps present in both
                    // rounds.
                    var missingApps = cur
                        .Where(app => removedApps.Select(a => a.App).Concat(newApps.Select(a => a.App))
                            .All(name => name != app.Name))
                        .Select(a => new LibraryInfo(a))
                        .ToList();

                    // Example: previous [A, B] and catalog [B, C] give [B, C, missing A];
                    // unchanged apps are re-emitted as well.
                    return missingApps.Concat(newApps).Concat(removedApps).ToList();
                })
                .SelectMany(storeInfos => storeInfos)
                .Notify(this, storeInfo => storeInfo);
    }
}
