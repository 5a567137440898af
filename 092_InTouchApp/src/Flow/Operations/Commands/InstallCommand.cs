/*
 * Service-side install command using OperationContext.Default, the context SetupService puts under
 * --installs.
 */
using System.Collections.Generic;
using InTouch.DTO;

namespace InTouch.App.Flow.Operations.Commands;

internal class InstallCommand : ServiceSideOperationCommand
{
	public override bool Trace => true;

	public InstallCommand(string app, string channel, string version, string commercialVersion, IEnumerable<string> relatedApps) : base(app, channel, version, commercialVersion, relatedApps, OperationContext.Default)
	{
	}
}
