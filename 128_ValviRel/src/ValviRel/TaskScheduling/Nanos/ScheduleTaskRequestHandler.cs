/*
 * Turns each incoming schedule request into either a task definition or an error for a missing
 * program. When the program file exists, it builds a Task Scheduler definition and notifies it as
 * a TaskSchedulerDefinition. Otherwise it adds a CannotScheduleAppError to the shared
 * SchedulingErrors state under the request id, which is where the command handlers look for it.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using Flow.Reactive.Streams;
using InTouch.TaskScheduling.Commands;
using InTouch.TaskScheduling.Streams.Internal;
using InTouch.TaskScheduling.Streams.Public;
using Microsoft.Win32.TaskScheduler;

namespace InTouch.TaskScheduling.Nanos
{
	internal class ScheduleTaskRequestHandler : HandlerNano<ScheduleTaskRequest>
	{
		/// <summary>
		/// Concat subscribes to each inner observable only after the previous one completes, so
		/// updates and notifications keep the order of the incoming requests.
		/// </summary>
		public override IObservable<Unit> Connect() =>
			Handle
				.Select(handle => handle.App.Exists
					? (IStreamData)CreateDefinition(handle)
					: new CannotScheduleAppError(handle.Id, handle.App))
				.Select(payload => payload is CannotScheduleAppError error
					? Observable
						.Return(error)
						.Update(this, (CannotScheduleAppError err, SchedulingErrors errors) => errors.Values.Add(err.Id, err))
					: Observable
						.Return(payload)
						.Notify(this, _ => (TaskSchedulerDefinition)payload))
				.Concat();

		private static TaskSchedulerDefinition CreateDefinition(ScheduleTaskRequest request)
		{
			var definition = new TaskService().NewTask();

			definition.RegistrationInfo.Description = "InTouch deferred execution of " + request.App.Name;
			
			definition.Actions.Add(new ExecAction(request.App.Name, request.Args, request.App.Directory?.FullName));
			
			// User configuration over penultimate action
			request.UserConfig(definition);
			
			// Always superuser
			definition.Principal.RunLevel = TaskRunLevel.Highest;

			definition.Settings.DisallowStartIfOnBatteries = false;
						
			// The program name drops its extension. For 'setup.exe' the Extension is '.exe', so
			// Program becomes 'setup'. A file with no extension keeps its name unchanged.
			return new TaskSchedulerDefinition(request.Id, definition, request.App.Extension.Length != 0 ? request.App.Name.Replace(request.App.Extension, string.Empty) : request.App.Name, request.Args, request.Timeout, request.CancellationToken);
		}
	}
}
