/*
 * Command carrying apps as unnamed three-string tuples; this type gives the tuple fields no
 * meaning.
 */
using System.Collections.Generic;
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Operations.Commands;

internal class AddOperationRequestingCommand : Command
{
	public IEnumerable<(string, string, string)> Apps { get; }

	public AddOperationRequestingCommand(IEnumerable<(string, string, string)> apps)
	{
		Apps = apps;
	}
}
