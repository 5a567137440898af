/*
 * Turns successive store catalogs into a diff against the previous snapshot and emits one
 * StoreInfo per entry. The Scan keeps the last produced list as its state. Apps that disappeared
 * are reported as MissingStoreInfo, and those entries are left out of the next comparison, so a
 * removal is reported once and an app that returns counts as new again.
 */
using Flow.Reactive;
using Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams.Private;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Catalog.Nanos.Store
{
#nullable enable
    public class StoreCatalogParser : EventListenerNano<StoreCatalogNotification>
    {
        public override IObservable<System.Reactive.Unit> Connect() =>
            Listen
                .Select(notification => notification.Catalog)
                .Scan(
                    seed: new List<StoreInfo>(),
                    accumulator: (prev, cur) =>
                    {
                        // Example: previous available {A, B}, current {B, C}; newApps is [C],
                        // removedApps is [Missing A], and the result is [B, C, Missing A].
                        var previousAvailableApps = prev.Where(a => a is not MissingStoreInfo).ToList();

                        // Apps are matched only by their App value, so against the empty seed
                        // every entry of the first catalog is new.
                        var newApps = cur
                            .Where(app => previousAvailableApps.All(a => a.App != app.App))
                            .Select(a => new StoreInfo(a))
                            .ToList();

                        var removedApps = previousAvailableApps
                            .Where(app => cur.All(a => a.App != app.App))
                            .Select(a => new MissingStoreInfo(a.App))
                            .ToList();

                        // Note: Concat to prevent empty application in the app store
                        return cur
                            .Where(app => removedApps.Select(a => a.App).Concat(newApps.Select(a => a.App)).All(name => name != app.App))
                            .Select(a => new StoreInfo(a))
                            .ToList()
                            .Concat(newApps)
                            .Concat(removedApps)
                            .ToList();
                    })
               .SelectMany(storeInfos => storeInfos)
               .Notify(this, storeInfo => storeInfo);
    }
#nullable disable
}
