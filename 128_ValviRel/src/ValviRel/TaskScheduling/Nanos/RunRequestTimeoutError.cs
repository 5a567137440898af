/*
 * Error with code -4003 whose reason names a run request that did not finish before its scheduling
 * timeout.
 */
using InTouch.TaskScheduling.Streams.Public;

namespace InTouch.TaskScheduling.Nanos
{
	public class RunRequestTimeoutError : SchedulingError
	{
		public override int Code => -4003;
		public override string Reason { get; }

		public RunRequestTimeoutError(string runRequest)
		{
			Reason = $"Could not complete '{runRequest}' schedule before scheduling timeout";
		}
	}
}
