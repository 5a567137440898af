/*
 * Persisted state holding the Task Scheduler folder. AlreadyAvailable becomes true once Root is
 * set.
 */
using Flow.Reactive.Streams.Persisted;
using Microsoft.Win32.TaskScheduler;

namespace InTouch.TaskScheduling.Streams.Internal
{
	internal class TaskSchedulerFolder : PersistedStreamData
	{
		public TaskFolder Root { get; set; }
		public bool AlreadyAvailable => Root != null;
	}
}
