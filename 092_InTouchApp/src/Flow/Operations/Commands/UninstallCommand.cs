/*
 * Uninstall needs only the app name; the other fields are filled with empty strings and an empty
 * array in the Uninstall context.
 */
using System;
using InTouch.DTO;

namespace InTouch.App.Flow.Operations.Commands;

internal class UninstallCommand : ServiceSideOperationCommand
{
	public override bool Trace => true;

	public UninstallCommand(string app) : base(app, string.Empty, string.Empty, string.Empty, Array.Empty<string>(), OperationContext.Uninstall)
	{
	}
}
