using System;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.App.Flow.Catalog.Streams.Private;
using InTouch.DTO;

namespace InTouch.App.Flow.Catalog.Nanos;

/// <summary>
/// Records the latest install failure of each product reported in a library notice; missing-library
/// notices are left to LibraryCleaner.
/// </summary>
internal class FailureScanner
	:
  EventListenerNano<LibraryInfo>
{
	public override IObservable<Unit> Connect() =>
		Listen.Where(notification => notification is not MissingLibraryInfo)
			  .Select(notification => notification.Info)
			  // The service reports an app's last operation as LastAttempt: one that is neither running nor a
			  // corruption is the failure.
			  .Select(info => ( app: info.Name, failure: info.LastAttempt is { Status: not (InstallationStatus.InProgress or InstallationStatus.Corrupted) } ? info.LastAttempt : null ))
			  .Update<( string app, OperationAttempt? failure ), Streams.Catalog>
			   (
				   this,
				   (app, catalog) =>
				   {
					   Streams.App availableApp = catalog.Ensure(app.app);
					   // A null failure overwrites any earlier one, which clears the failure once
					   // a later attempt reports none.
					   availableApp.Failure = app.failure;
					   catalog.UpdateOrInsert(app.app, availableApp);
				   }
			   );
}
