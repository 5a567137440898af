/*
 * Public persisted stream of scheduling results, which starts from an empty map.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.TaskScheduling.Streams.Public
{
	public class SchedulingResultsStream : PersistedStream<SchedulingResults>
	{
		public override SchedulingResults InitialState => new SchedulingResults();
		public override bool Public => true;
	}
}
