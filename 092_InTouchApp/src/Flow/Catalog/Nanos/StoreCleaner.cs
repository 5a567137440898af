/*
 * Handles only MissingStoreInfo notifications by stripping store licensing from an app's catalog
 * entry; apps absent from the catalog are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams.Private;
using InTouch.DTO;

namespace InTouch.App.Flow.Catalog.Nanos;

internal class StoreCleaner
	:
  EventListenerNano<StoreInfo>
{
	public override IObservable<Unit> Connect() =>
		Listen.Where(notification => notification is MissingStoreInfo)
			  .Update<StoreInfo, Streams.Catalog>
			   (
				   this,
				   (missingApp, catalog) =>
				   {
					   Streams.App? availableApp = catalog.GetData(missingApp.App);
					   if (availableApp == null)
						   return;

					   // An app with a Current value stays listed, with empty Entitlements and
					   // Trials rather than null, so LibraryCleaner's Any() checks still run on
					   // them; an app without one is removed.
					   if (availableApp.Current != null)
					   {
						   availableApp.Entitlements = new Dictionary<string, IReadOnlyCollection<LicenseInfo>>();
						   availableApp.Trials       = new Dictionary<string, IReadOnlyCollection<LicenseInfo>>();

						   catalog.UpdateOrInsert(missingApp.App, availableApp);
					   }
					   else
					   {
						   catalog.Remove(missingApp.App);
					   }
				   }
			   );
}
