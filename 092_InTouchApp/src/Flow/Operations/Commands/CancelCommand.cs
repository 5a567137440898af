/*
 * Command asking to cancel the operation identified by app and operation id; traced.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Operations.Commands;

internal class CancelCommand : Command
{
	public string App { get; }
	public string OperationId { get; }

	public override bool Trace => true;

	public CancelCommand(string app, string operationId)
	{
		App = app;
		OperationId = operationId;
	}
}
