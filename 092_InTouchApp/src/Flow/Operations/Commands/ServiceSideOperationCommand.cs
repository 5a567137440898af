/*
 * Abstract base for commands executed by the service: app, channel, version, commercial version,
 * related apps and an operation context. Each subclass fixes the context in its constructor call.
 */
using System.Collections.Generic;
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.DTO;

namespace InTouch.App.Flow.Operations.Commands;

internal abstract class ServiceSideOperationCommand : Command
{
	/// <summary>
	/// Every service-side command is traced unless a subclass overrides this.
	/// </summary>
	public override bool Trace => true;

	public string App { get; }

	public string Channel { get; }

	public string Version { get; }

	/// <summary>
	/// The only property that can change after construction.
	/// </summary>
	public string CommercialVersion { get; set; }

	public IEnumerable<string> RelatedApps { get; }

	public OperationContext Context { get; }

	public ServiceSideOperationCommand(string app, string channel, string version, string commercialVersion, IEnumerable<string> relatedApps, OperationContext context)
	{
		App = app;
		Channel = channel;
		Version = version;
		Context = context;
		CommercialVersion = commercialVersion;
		RelatedApps = relatedApps;
	}
}
