/*
 * Error for a schedule request whose program file does not exist, with code -4001 and a reason
 * naming the request id and the file.
 */
using System;
using System.IO;
using InTouch.TaskScheduling.Streams.Public;

namespace InTouch.TaskScheduling.Nanos
{
	public class CannotScheduleAppError : SchedulingError
	{
		public Guid Id { get; }
		public override int Code => -4001;
		public override string Reason { get; }

		public CannotScheduleAppError(Guid id, FileInfo app)
		{
			Id = id;
			Reason = $"Cannot schedule task {Id} since file '{app}' does not exist.";
		}
	}
}
