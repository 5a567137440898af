/*
 * Command to run a program with arguments as a scheduled task for the built-in Administrators
 * group, within a timeout. The reply pairs a result kind with a code.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Threading;
using InTouch.MediatR.Definitions;

namespace InTouch.TaskScheduling
{
	public class ScheduleTaskAsBuiltInAdminCommand : ICommand<(TaskSchedulerResult result, int code)>
	{
		public FileInfo Program { get; }
		public string Args { get; }
		public TimeSpan Timeout { get; }
		public ScheduleTaskAsBuiltInAdminCommand(FileInfo program, string args, TimeSpan timeout)
		{
			Program = program;
			Args = args;
			Timeout = timeout;
		}
	}
}
