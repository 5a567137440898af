/*
 * Service-side repair command in the Repair context; it inherits Trace true from its base.
 */
using System.Collections.Generic;
using InTouch.DTO;

namespace InTouch.App.Flow.Operations.Commands;

internal class RepairCommand : ServiceSideOperationCommand
{
	public RepairCommand(string app, string channel, string version, string commercialVersion, IEnumerable<string> relatedApps) : base(app, channel, version, commercialVersion, relatedApps, OperationContext.Repair)
	{
	}
}
