/*
 * Outcome of one elevated operation. App, Id and Context read through to the wrapped
 * ElevatedUpdate; only Success is stored here.
 */
using System;
using InTouch.DTO;

namespace InTouch.App.Flow.ElevatedUpdates.Streams.Internal;

internal class UpdateResult
{
	private readonly ElevatedUpdate _setup;

	public AppInfo App => _setup.Info;

	public Guid Id => _setup.Id;

	public OperationContext Context => _setup.OperationContext;

	public bool Success { get; }

	public UpdateResult(ElevatedUpdate setup, bool success)
	{
		_setup = setup;
		Success = success;
	}
}
