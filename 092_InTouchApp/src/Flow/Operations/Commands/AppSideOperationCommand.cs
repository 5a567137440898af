/*
 * Abstract base for commands that target a single app by name only.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Operations.Commands;

internal abstract class AppSideOperationCommand : Command
{
	public string App { get; }

	protected AppSideOperationCommand(string app)
	{
		App = app;
	}
}
