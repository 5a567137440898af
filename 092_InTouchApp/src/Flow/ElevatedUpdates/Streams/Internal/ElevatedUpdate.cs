/*
 * Immutable record of one pending elevated operation: app info, id, and the context that decides
 * which SetupService argument list it goes into.
 */
using System;
using InTouch.DTO;

namespace InTouch.App.Flow.ElevatedUpdates.Streams.Internal;

internal class ElevatedUpdate
{
	public AppInfo Info { get; }

	public Guid Id { get; }
		
	public OperationContext OperationContext { get; }

	public ElevatedUpdate(AppInfo info, Guid id, OperationContext operationContext)
	{
		Info = info;
		Id = id;
		OperationContext = operationContext;
	}
}
