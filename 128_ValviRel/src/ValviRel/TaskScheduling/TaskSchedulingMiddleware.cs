/*
 * Flow middleware that logs the type name of each scheduling message at debug level and returns
 * every message unchanged.
 */
using Velnonor.Logging;
using Flow.Reactive.Streams;
using Flow.Reactive.Streams.Middleware;
using InTouch.TaskScheduling.Commands;
using InTouch.TaskScheduling.Streams.Internal;
using InTouch.TaskScheduling.Streams.Public;

namespace InTouch.TaskScheduling
{
	public class TaskSchedulingMiddleware : IMiddleware
	{
		private readonly ILogger _logger;

		public TaskSchedulingMiddleware(ILogger logger)
		{
			_logger = logger;
		}

		public TStreamData Intercept<TStreamData>(TStreamData data) where TStreamData : IStreamData
		{
			switch (data)
			{				
				// All listed types share one logging branch. A new scheduling message type is only
				// logged if a case is added here.
				case TaskSchedulerDefinition:					
				case TaskSchedulerFolder:					
				case TaskSchedulerRunRequest:					
				case TaskSchedulerRun:					
				case SchedulingErrors:				
				case SchedulingResults:
				case ScheduleTaskRequest:
					_logger.Debug($"TaskSchedulingMicro: {data.GetType().Name}");
					break;
				// Any other data passes through without being logged.
				default:
					break;
			}
			return data;
		}
	}
}
