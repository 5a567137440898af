/*
 * On a clear command, sets every Requesting or Started report across all apps in the service-side
 * history to Finished. All entries are then written back in a single UpdateMultiple call.
 */
using System.Reactive;
using Flow.Reactive.Services;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Operations.Streams;

namespace InTouch.App.Flow.Operations.Nanos.Commands
{
	internal class ClearOperationRequestingCommandHandler
		: HandlerNano<ClearOperationRequestingCommand>
	{
		public override IObservable<Unit> Connect()
		{
			return Handle.Update<ClearOperationRequestingCommand, ServiceSideOperationsHistory>(this, (_, history) =>
			{
				// Select is lazy, so the status changes happen only when ToList enumerates it just
				// before UpdateMultiple. The key list is copied first so that enumeration reads a
				// fixed set of keys.
				var operations = history.GetAllKeys().ToList().Select(key =>
				{
					var operation = history[key];
					operation.Where(report => report.Status == ServiceSideOperationStatus.Requesting || report.Status == ServiceSideOperationStatus.Started)
						.ToList().ForEach(report =>
						{
							report.Status = ServiceSideOperationStatus.Finished;
						});
					return (key, operation);
				});
				history.UpdateMultiple(operations.ToList());
			});
		}	
	}
}
