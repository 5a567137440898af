/*
 * Public persisted stream of scheduling errors, which starts from an empty map.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.TaskScheduling.Streams.Public
{
	public class SchedulingErrorsStream : PersistedStream<SchedulingErrors>
	{
		public override SchedulingErrors InitialState => new SchedulingErrors();
		public override bool Public => true;
	}
}
