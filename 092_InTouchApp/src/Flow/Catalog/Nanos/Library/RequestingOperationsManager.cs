/*
 * Combines library catalog notifications with the current InTouchState and sends
 * operation-requesting commands. It sends a clear command while the server is down, and otherwise
 * an add command for apps that have just entered InProgress. Scan holds the previous catalog so
 * each app is added only on that transition.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.App.Flow.Catalog.Streams.Private;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Status.Streams;
using InTouch.Configurations.Client;
using InTouch.DTO;

namespace InTouch.App.Flow.Catalog.Nanos.Library;

internal class RequestingOperationsManager : EventListenerNano<LibraryCatalogNotification>
{
	public override IObservable<Unit> Connect() =>
		ListenAndCombineQuery<InTouchState>()
			.Select(payload => (Library: payload.Item1, State: payload.Item2))
			.Scan((Command: (Command)null, Library: (LibraryCatalogNotification)null, State: (InTouchState)null), (prev, current) =>
			{
				// A down server clears requests on every emission, yet the catalog is still
				// carried forward as the next comparison base.
				if (current.State.Status == InTouchStatus.ServerDown)
					return (new ClearOperationRequestingCommand(), current.Library, current.State);

				var oldCatalog = prev.Library?.Catalog ?? new LibraryCatalog();

				var requestingApps = (current.Library?.Catalog ?? new LibraryCatalog())
					.Where(app => app.LastAttempt?.Status == InstallationStatus.InProgress)
					.Select(app => (app.Name, app.LastAttempt.Version, app.LastAttempt.CommercialVersion))
					.ToList();

				// In-progress apps that were already in progress in the old catalog are not re-added.
				var previousRequestingApps = requestingApps
					.Where(app => oldCatalog.Any(o => o.Name == app.Name && o.LastAttempt?.Status == InstallationStatus.InProgress))
					.ToList();

				// Example: the old catalog has X in progress and the new one has X and Y, so only
				// (Y, version, commercial version) is added.
				var command = requestingApps.Except(previousRequestingApps).ToList();
				return (new AddOperationRequestingCommand(command), current.Library, current.State);
			})
			.Select(payload => payload.Command)
			.Where(command => command is not AddOperationRequestingCommand a || a.Apps.Any())
			.SendCommand(this, command => command);
}
