/*
 * Service-side update command in the NotificationUpdate context, the one SetupService places under
 * --updates.
 */
using System.Collections.Generic;
using InTouch.DTO;

namespace InTouch.App.Flow.Operations.Commands;

internal class UpdateCommand : ServiceSideOperationCommand
{
	public override bool Trace => true;

	public UpdateCommand(string app, string channel, string version, string commercialVersion, IEnumerable<string> relatedApps) : base(app, channel, version, commercialVersion, relatedApps, OperationContext.NotificationUpdate)
	{
	}
}
