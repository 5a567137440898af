/*
 * Persisted state mapping request ids to their scheduling error. The command handlers wait for
 * their own id to appear here.
 */
using System;
using System.Collections.Generic;
using Flow.Reactive.Streams.Persisted;

namespace InTouch.TaskScheduling.Streams.Public
{
	public class SchedulingErrors : PersistedStreamData
	{
		public IDictionary<Guid, SchedulingError> Values { get; } = new Dictionary<Guid, SchedulingError>();
	}
}
