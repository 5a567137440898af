/*
 * App-side command naming a version, an executable and its argument string for one app; traced.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Operations.Commands;

internal class RunCommand : AppSideOperationCommand
{
	public string Version { get; }

	public string Exe { get; }

	public string ExeArgs { get; }

	public override bool Trace => true;

	public RunCommand(string app, string version, string exe, string exeArgs) : base(app)
	{
		Version = version;
		Exe = exe;
		ExeArgs = exeArgs;
	}
}
