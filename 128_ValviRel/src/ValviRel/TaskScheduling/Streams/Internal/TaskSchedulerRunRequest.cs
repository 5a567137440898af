/*
 * Event asking for a registered task to be run. It carries the request id, program name,
 * arguments, timeout and the caller's cancellation token. ShortFormat adds the program and id to
 * the base text for logs.
 */
using System;
using System.Threading;
using Flow.Reactive.Streams.Ephemeral;
using Microsoft.Win32.TaskScheduler;

namespace InTouch.TaskScheduling.Streams.Internal
{
	internal class TaskSchedulerRunRequest : StreamData
	{
		public Guid Id { get; }
		public Task Task { get; }
		public string Program { get; }
		public string Args { get; }
		public TimeSpan Timeout { get; }
		public CancellationToken CancellationToken { get; }
        
		public TaskSchedulerRunRequest(Guid id, Task task, string program, string args, TimeSpan timeout, CancellationToken cancellationToken)
		{
			Id = id;
			Task = task;
			Program = program;
			Args = args;
			Timeout = timeout;
			CancellationToken = cancellationToken;
		}

		public override string ShortFormat => $"{base.ShortFormat} {Program}_{Id}";
	}
}
