/*
 * StructureMap registry that adds TaskSchedulingMiddleware as an IMiddleware, creating a new
 * instance on each resolution.
 */
using Flow.Reactive.Streams.Middleware;
using StructureMap;

namespace InTouch.TaskScheduling
{
	public class TaskSchedulingRegistry : Registry
	{
		public TaskSchedulingRegistry()
		{
			For<IMiddleware>().Use<TaskSchedulingMiddleware>().Transient();
		}
	}
}
