/*
 * Event describing a registered task and its running instance, with the request id, program name
 * and timeout. ShortFormat adds the program and id to the log text.
 */
using System;
using Flow.Reactive.Streams.Ephemeral;
using Microsoft.Win32.TaskScheduler;

namespace InTouch.TaskScheduling.Streams.Internal
{
	public class TaskSchedulerRun : StreamData
	{
		public Guid Id { get; }
		public Task Request { get; }
		public RunningTask Instance { get; }
		public string Program { get; }
		public TimeSpan Timeout { get; }

		public TaskSchedulerRun(Guid id, Task request, RunningTask instance, string program, TimeSpan timeout)
		{
			Id = id;
			Request = request;
			Instance = instance;
			Program = program;
			Timeout = timeout;
		}

		public override string ShortFormat => $"{base.ShortFormat} {Program}_{Id}";
	}
}
