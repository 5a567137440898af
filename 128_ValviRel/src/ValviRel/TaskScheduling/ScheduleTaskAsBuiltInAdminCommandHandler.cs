/*
 * Handles the built-in admin command by sending a ScheduleTaskRequest through the flow and waiting
 * for its outcome. The request's UserConfig sets the task principal's group to the local name of
 * the Administrators group. Two queries watch the shared SchedulingResults and SchedulingErrors
 * state for the request's id. The first entry to appear under that id becomes the answer, and
 * debug lines are logged at request, outcome and finish.
 */
using Velnonor.Logging;
using Flow.Reactive;
using InTouch.MediatR.Definitions;
using InTouch.TaskScheduling.Commands;
using InTouch.TaskScheduling.Nanos;
using InTouch.TaskScheduling.Streams.Internal;
using InTouch.TaskScheduling.Streams.Public;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace InTouch.TaskScheduling
{
	public class ScheduleTaskAsBuiltInAdminCommandHandler : ICommandHandler<ScheduleTaskAsBuiltInAdminCommand, (TaskSchedulerResult result, int code)>
	{
		private readonly IFlow _flow;
		private readonly ILogger _logger;

		private static SecurityIdentifier BuiltInAdminsSid => new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
		/// <summary>
		/// Translating the well-known SID gives the account name in the machine's language, for
		/// example BUILTIN\Administrators on an English system.
		/// </summary>
		private static IdentityReference BuiltInAdministrators => BuiltInAdminsSid.Translate(typeof(NTAccount));

		public ScheduleTaskAsBuiltInAdminCommandHandler(IFlow flow, ILogger logger)
		{
			_flow = flow;
			_logger = logger;
		}

		internal static string LogTag() => "[Task Scheduling]";
				
		public async Task<(TaskSchedulerResult result, int code)> Handle(ScheduleTaskAsBuiltInAdminCommand request, CancellationToken cancellationToken)
		{
			ScheduleTaskRequest scheduleRequest = new ScheduleTaskRequest
			{
				App = request.Program,
				Args = request.Args,
				Timeout = request.Timeout,
				CancellationToken = cancellationToken,
				UserConfig = task => task.Principal.GroupId = $"{BuiltInAdministrators}"
			};
			
			var programArgs = $"PROGRAM => {scheduleRequest.App} {scheduleRequest.Args}";
			_logger.Debug($"{LogTag()} '{scheduleRequest.Id}' Request | {programArgs}");
			
			var successes = _flow
				.Query<SchedulingResults>()
				.FirstAsync(results => results.Values.ContainsKey(scheduleRequest.Id))
				.Select(results => results.Values[scheduleRequest.Id])
				.Do(exitCode => _logger.Debug($"{LogTag()} '{scheduleRequest.Id}' run to end with exit code {exitCode} | {programArgs}"))
				.Select(exitCode => (result: TaskSchedulerResult.Success, code: exitCode));
			
			// A RunAdminError maps to NotAdmin and any other error maps to Failure. In both cases
			// the error's Code becomes the returned code.
			var errors = _flow
				.Query<SchedulingErrors>()
				.FirstAsync(errors => errors.Values.ContainsKey(scheduleRequest.Id))
				.Select(errors => errors.Values[scheduleRequest.Id])
				.Do(error => _logger.Debug($"{LogTag()} {error.Reason} | {programArgs}"))
				.Select(error => (result: error is RunAdminError ? TaskSchedulerResult.NotAdmin : TaskSchedulerResult.Failure, code: error.Code));

			await _flow.Send(scheduleRequest).ToTask(cancellationToken);

			// Take(1) keeps whichever of success or error arrives first. That answer is held back
			// one second before the task completes. Cancelling the token ends the wait.
			var response = await successes.Merge(errors).Take(1).Delay(TimeSpan.FromSeconds(1)).ToTask(cancellationToken);
			
			_logger.Debug($"{LogTag()} '{scheduleRequest.Id}' Finished | {programArgs}");

			return response;
		}
	}
}
