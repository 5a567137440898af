/*
 * Handles the logged-user command like the admin handler, except that the task principal's group
 * is set to the local name of the built-in Users group. Before scheduling, it asks WMI which user
 * is signed in. If none is found or the lookup throws, it returns Failure with code -1 and sends
 * nothing. Otherwise it sends the ScheduleTaskRequest and answers with the first entry for the
 * request id in SchedulingResults or SchedulingErrors.
 */
using System;
using System.Linq;
using System.Management;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;
using Flow.Reactive;
using InTouch.MediatR.Definitions;
using InTouch.TaskScheduling.Commands;
using InTouch.TaskScheduling.Nanos;
using InTouch.TaskScheduling.Streams.Internal;
using InTouch.TaskScheduling.Streams.Public;

namespace InTouch.TaskScheduling
{
    public class ScheduleTaskAsLoggedUserCommandHandler : ICommandHandler<ScheduleTaskAsLoggedUserCommand, (TaskSchedulerResult result, int code)>
    {
        private readonly IFlow _flow;
        private readonly ILogger _logger;

        private static SecurityIdentifier BuiltinUsersSid => new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
        private static IdentityReference BuiltInUsers => BuiltinUsersSid.Translate(typeof(NTAccount));

        public ScheduleTaskAsLoggedUserCommandHandler(IFlow flow, ILogger logger)
        {
            _flow = flow;
            _logger = logger;
        }

        internal static string LogTag() => "[Task Scheduling]";

        public async Task<(TaskSchedulerResult result, int code)> Handle(ScheduleTaskAsLoggedUserCommand request, CancellationToken cancellationToken)
        {
            // The SID is only checked for presence. It is not passed into the request.
            if (string.IsNullOrWhiteSpace(GetCurrentLoggedInUserSid()))
            {
                return (TaskSchedulerResult.Failure, -1);
            }

            var scheduleRequest = new ScheduleTaskRequest
            {
                App = request.Program,
                Args = request.Args,
                Timeout = request.Timeout,
                CancellationToken = cancellationToken,
                UserConfig = task => task.Principal.GroupId = $"{BuiltInUsers}"
            };

            var programArgs = $"PROGRAM => {scheduleRequest.App} {scheduleRequest.Args}";

            // Unlike the admin handler, this handler does not log a request line or a finish line;
            // only the outcome is logged.
            var successes = _flow
                .Query<SchedulingResults>()
                .FirstAsync(results => results.Values.ContainsKey(scheduleRequest.Id))
                .Select(results => results.Values[scheduleRequest.Id])
                .Do(exitCode => _logger.Debug($"{LogTag()} '{scheduleRequest.Id}' run to end with exit code {exitCode} | {programArgs}"))
                .Select(exitCode => (result: TaskSchedulerResult.Success, code: exitCode));

            var errors = _flow
                .Query<SchedulingErrors>()
                .FirstAsync(errors => errors.Values.ContainsKey(scheduleRequest.Id))
                .Select(errors => errors.Values[scheduleRequest.Id])
                .Do(error => _logger.Debug($"{LogTag()} {error.Reason} | {programArgs}"))
                .Select(error => (result: error is RunAdminError ? TaskSchedulerResult.NotAdmin : TaskSchedulerResult.Failure, code: error.Code));

            await _flow.Send(scheduleRequest).ToTask(cancellationToken);

            // Same first-outcome rule as the admin handler: the earliest result or error wins and
            // is returned after a one-second delay.
            var response = await successes.Merge(errors).Take(1).Delay(TimeSpan.FromSeconds(1)).ToTask(cancellationToken);

            return response;
        }

        /// <summary>
        /// Returns the SID string of the account named in Win32_ComputerSystem.UserName. It returns
        /// null when WMI yields no row, the name is empty, or any step throws. Exceptions are
        /// logged as errors and not rethrown.
        /// </summary>
        private string GetCurrentLoggedInUserSid()
        {
            try
            {
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
                var queryCollection = searcher.Get();
                var computerSystem = queryCollection.OfType<ManagementObject>().FirstOrDefault();
                // UserName can be missing or empty when no one is signed in interactively, and the
                // as-cast turns a non-string value into null.
                var userName = computerSystem?["UserName"] as string;

                if(string.IsNullOrWhiteSpace(userName))
                    return null;

                var ntAccount = new NTAccount(userName);
                // Translate throws when the name cannot be mapped to a SID, which sends control to
                // the catch below.
                var sid = (SecurityIdentifier)ntAccount.Translate(typeof(SecurityIdentifier));
                return sid.Value;
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to detect logged in user: {e.Message}");
                return null;
            }
        }
    }
}
