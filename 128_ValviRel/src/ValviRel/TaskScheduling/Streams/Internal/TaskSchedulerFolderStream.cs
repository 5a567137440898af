/*
 * Persisted stream of the folder state, which starts with no Root set.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.TaskScheduling.Streams.Internal
{
	internal class TaskSchedulerFolderStream : PersistedStream<TaskSchedulerFolder>
	{
		public override TaskSchedulerFolder InitialState => new TaskSchedulerFolder();
	}
}
