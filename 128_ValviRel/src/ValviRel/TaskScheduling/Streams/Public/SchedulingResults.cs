/*
 * Persisted state mapping request ids to exit codes. The command handlers treat an entry here as
 * success.
 */
using System;
using System.Collections.Generic;
using Flow.Reactive.Streams.Persisted;

namespace InTouch.TaskScheduling.Streams.Public
{
	public class SchedulingResults : PersistedStreamData
	{
		public Dictionary<Guid, int> Values { get; } = new Dictionary<Guid, int>();
	}
}
