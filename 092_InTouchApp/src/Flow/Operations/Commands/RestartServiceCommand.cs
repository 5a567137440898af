/*
 * App-side command for one app, carrying a string-to-string property dictionary.
 */
using System.Collections.Generic;

namespace InTouch.App.Flow.Operations.Commands;

internal class RestartServiceCommand : AppSideOperationCommand
{
	public IDictionary<string, string> Properties { get; }

	public RestartServiceCommand(string app, IDictionary<string, string> properties) : base(app)
	{
		Properties = properties;
	}
}
