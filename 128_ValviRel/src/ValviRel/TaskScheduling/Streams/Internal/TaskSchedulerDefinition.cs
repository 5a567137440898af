/*
 * Internal message carrying a built task definition along with the request id, the program name
 * without its extension, the arguments, the timeout and the caller's cancellation token.
 * ShortFormat appends program and id, such as 'setup_<id>', so log lines can be matched to
 * requests.
 */
using System;
using System.Threading;
using Flow.Reactive.Streams.Ephemeral;
using Microsoft.Win32.TaskScheduler;

namespace InTouch.TaskScheduling.Streams.Internal
{
	internal class TaskSchedulerDefinition : StreamData
	{
		public Guid Id { get; }
		public TaskDefinition Task { get; }
		public string Program { get; }
		public string Args { get; }
		public TimeSpan Timeout { get; }
		public CancellationToken CancellationToken { get; }
        
		public TaskSchedulerDefinition(Guid id, TaskDefinition task, string program, string args,
			TimeSpan timeout, CancellationToken cancellationToken)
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
