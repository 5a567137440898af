/*
 * For each app in an incoming command, appends a Requesting report at zero percent to that app's
 * list in the shared service-side operations history. The report is written back to the history
 * under the app's name.
 */
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Operations.Streams;

namespace InTouch.App.Flow.Operations.Nanos.Commands
{
	internal class AddOperationRequestingCommandHandler
		: HandlerNano<AddOperationRequestingCommand>
	{
		public override IObservable<Unit> Connect()
		{
			return Handle.Select(command => command.Apps)
				.SelectMany(apps => apps)
				.Update<(string Name, string Version, string CommercialVersion), ServiceSideOperationsHistory>(this, (app, history) =>
				{
					var operations = history.Ensure(app.Name);
					var lastPending = operations.Any() ? operations.Last() : null;
					// Only the newest report is checked. For example, a list ending in an OnGoing
					// report skips the app, so no second request is queued while one is still
					// open. An empty list, or one ending in Finished, gets the new report.
					if (lastPending != null && lastPending.Status != ServiceSideOperationStatus.Finished)
					{
						return;
					}

					var report = new ServiceSideOperationReport
					{
						Name = app.Name,
						Version = app.Version,
						CommercialVersion = app.CommercialVersion,
						Status = ServiceSideOperationStatus.Requesting,
						Percentage = 0
					};

					operations.Add(report);
					history.Update(report.Name, operations);
				});
		}
	}
}
