/*
 * Turns each store snapshot into per-app licence maps and writes them into the catalog;
 * MissingStoreInfo notifications are left to StoreCleaner. Licences are grouped by (Name,
 * Channel), only Enabled or Degraded ones are kept, and they are then regrouped by app, with
 * channels that kept nothing dropped. For example, (A, x, Enabled), (A, x, Expired) and (A, y,
 * Disabled) become A → {x: [the Enabled licence]}.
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

internal class EntitlementsScanner
	:
  EventListenerNano<StoreInfo>
{
	public override IObservable<Unit> Connect() =>
		Listen.Where(notification => notification is not MissingStoreInfo)
			  .Select
			   (
				   storeInfo =>
					   storeInfo.LicenseInfoPerChannel
								.GroupBy(l => (l.Name, l.Channel), l => l)
								.Select
								 (
									 g =>

										 (Name: g.Key.Name, Channel: g.Key.Channel, Entitlements: g.ToList()
																								   .Where
																									(
																										entitlement
																											=> entitlement.Status == LicenseStatus.Enabled
																											|| entitlement.Status == LicenseStatus.Degraded
																									)
																								   .ToList())

								 )
								.GroupBy(g => g.Name, g => ( g.Channel, g.Entitlements ))
								.Select(g => ( App: g.Key, Entitlements: g.Where(x => x.Entitlements.Count > 0)
																		  .ToDictionary(x => x.Channel, x => (IReadOnlyCollection<LicenseInfo>)x.Entitlements.AsReadOnly()) ))
							   .ToList()
			   )
			  .Update<List<( string, Dictionary<string, IReadOnlyCollection<LicenseInfo>> )>, Streams.Catalog>
			   (
				   this,
				   (trials, catalog) =>
				   {
					   foreach ((string App, Dictionary<string, IReadOnlyCollection<LicenseInfo>>) @project in trials)
					   {
						   // An app with no usable channel is skipped rather than written, so any
						   // Entitlements it already holds in the catalog stay unchanged.
						   if (@project.Item2.Count == 0)
							   continue;

						   // The entry comes from Ensure and is written back with UpdateOrInsert,
						   // so only Entitlements is replaced and its other fields are kept.
						   Streams.App availableApp = catalog.Ensure(@project.App);
						   availableApp.Entitlements = @project.Item2;

						   catalog.UpdateOrInsert(@project.App, availableApp);
					   }
				   }
			   );
}
