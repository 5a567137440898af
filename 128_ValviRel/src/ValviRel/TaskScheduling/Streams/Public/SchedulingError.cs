/*
 * Base for scheduling errors. Each subclass supplies a numeric code and a readable reason.
 */
using Flow.Reactive.Streams.Ephemeral;

namespace InTouch.TaskScheduling.Streams.Public
{
	public abstract class SchedulingError : StreamData
	{
		public abstract int Code { get; }
		public abstract string Reason { get; }
	}
}
