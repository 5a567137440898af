/*
 * Removes pending elevated updates once results for them arrive. It watches the UpdateResults
 * query, skips result sets with no items, and, through the Update extension, edits the
 * ElevatedUpdates state so that every entry with a matching result is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.App.Flow.ElevatedUpdates.Streams.Internal;
using InTouch.ServiceMonitor.Monitor.Service;

namespace InTouch.App.Flow.ElevatedUpdates.Nanos;

internal class ClearElevatedUpdates : QueryNano<UpdateResults>
{
    private readonly IServicesController _services;

    public ClearElevatedUpdates(IServicesController services)
    {
        _services = services;
    }

    public override IObservable<Unit> Connect()
    {
        return Query
            .Select(results => results.Items)
            .Where(updateResults => updateResults.Any())
            .Update(this, ( IEnumerable<UpdateResult> updateResults, Streams.Internal.ElevatedUpdates elevatedUpdates ) =>
            {
                // Matching uses AppInfo.Equals between each result's App and the entry's Info.
                // Success is never checked, so a failed result clears its entry too.
                elevatedUpdates.RemoveItems(update => updateResults.Any(result => result.App.Equals(update.Info)));
            });
    }
}
