/*
 * Reacts only to MissingLibraryInfo notifications, so an app that has left the library either
 * loses its install state or is dropped from the catalog; apps the catalog does not hold are
 * ignored.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams.Private;

namespace InTouch.App.Flow.Catalog.Nanos;

internal class LibraryCleaner
	:
  EventListenerNano<LibraryInfo>
{
	public override IObservable<Unit> Connect() =>
		Listen.Where(notification => notification is MissingLibraryInfo)
			  .Update<LibraryInfo, Streams.Catalog>
			   (
				   this,
				   (missingApp, catalog) =>
				   {
					   Streams.App? availableApp = catalog.GetData(missingApp.App);
					   if (availableApp == null)
						   return;

					   // An app with entitlements or trials stays listed with Staged, Failure and
					   // Corrupted cleared; otherwise nothing keeps it and it is removed.
					   bool anyEntitlement = availableApp.Entitlements.Any()
						|| availableApp.Trials.Any();

					   if (anyEntitlement)
					   {
						   availableApp.Staged   = null;
						   availableApp.Failure  = null;
						   availableApp.Corrupted = null;

						   catalog.UpdateOrInsert(missingApp.App, availableApp);
					   }
					   else
					   {
						   catalog.Remove(missingApp.App);
					   }
				   }
			   );
}
