using System.Reflection;
using System.Runtime.CompilerServices;
using Flow.Reactive.Streams.Middleware;
using StructureMap;

namespace Flow.Reactive.StructureMap
{
    public static class FlowContainerExtensions
    {
        private static readonly ConditionalWeakTable<Container, ReactiveFlow> Flows = new ConditionalWeakTable<Container, ReactiveFlow>();

        /// <summary>
        /// Adds the modules to the container's flow, registered as the IFlow singleton on the first
        /// call. Nanos are built by the container, so they get their dependencies injected; the
        /// flow starts the first time IFlow is resolved.
        /// </summary>
        public static IContainer AttachFlow(this Container container, params (string module, Assembly assembly)[] modules)
        {
            var flow = Flows.GetValue(container, Register);
            flow.Attach(modules);
            return container;
        }

        private static ReactiveFlow Register(Container container)
        {
            var flow = new ReactiveFlow(type => container.GetInstance(type), () => container.GetAllInstances<IMiddleware>());
            container.Configure(cfg => cfg.For<IFlow>().Use("flow", _ =>
            {
                lock (flow)
                {
                    if (!flow.Started)
                    {
                        flow.Start();
                    }
                }

                return flow;
            }).Singleton());
            return flow;
        }
    }
}
