/*
 * Registers the monitor program's objects with StructureMap as singletons. Each of the four
 * monitors is also added under IMonitor, so asking for all IMonitor instances returns those same
 * objects. The Build methods construct monitors by hand to pass TaskPoolScheduler.Default and pull
 * the rest from the container. ServiceMonitor depends on the heartbeat monitor and HealingMonitor
 * on ServiceMonitor, so resolving the healing monitor builds that chain first.
 */
using System.Reactive.Concurrency;
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.StructureMap;
using InTouch.ServiceMonitor.Monitor.Healing;
using InTouch.ServiceMonitor.Monitor.MessagingBroker;
using InTouch.ServiceMonitor.Monitor.Server;
using InTouch.ServiceMonitor.Monitor.Service;
using InTouch.ServiceMonitor.Services;
using StructureMap;

namespace InTouch.ServiceMonitor;

public class ServiceMonitorRegistry : Registry
{
    /// <summary>
    /// One instance of each monitor for the whole program, also handed out together as the list of
    /// monitors.
    /// </summary>
    public ServiceMonitorRegistry()
    {
        For<IServiceMonitorConfigurations>().Use<ServiceMonitorConfigurations>().Singleton();
        For<IProcessManager>().Use<ProcessManager>().Singleton();
        For<IWindowsServiceManager>().Use<WindowsServiceManager>().Singleton();
        For<IServicesController>().Use<ServicesController>().Singleton();
        For<INetworkInterface>().Use<NetInterface>().Singleton();
        For<INetworkAvailabilityMonitor>().Use<NetworkAvailabilityMonitor>().Singleton();
        // The healing client targets InTouchService.Host with its own new HttpClient; as a
        // singleton, that one HttpClient serves every call.
        For<IHealingClient>().Use("healing client of the local service",
            ctx => new HealingClient(InTouchService.Host, new System.Net.Http.HttpClient(), ctx.GetInstance<Velnonor.Logging.ILogger>())).Singleton();

        For<IServiceHeartbeatMonitor>().Use("heartbeat monitor", BuildHeartbeatMonitor).Singleton();
        For<IServiceMonitor>().Use("service monitor", BuildServiceMonitor).Singleton();
        For<IServerMonitor>().Use("server monitor", BuildServerMonitor).Singleton();
        For<IMessagingBrokerMonitor>().Use("messaging broker monitor", BuildMessagingBrokerMonitor).Singleton();
        For<IHealingMonitor>().Use("healing monitor", BuildHealingMonitor).Singleton();

        // Each entry resolves through the singleton interface above, so the IMonitor list and
        // direct injections share instances.
        For<Monitor.IMonitor>().Add("service", ctx => ctx.GetInstance<IServiceMonitor>());
        For<Monitor.IMonitor>().Add("server", ctx => ctx.GetInstance<IServerMonitor>());
        For<Monitor.IMonitor>().Add("messaging broker", ctx => ctx.GetInstance<IMessagingBrokerMonitor>());
        For<Monitor.IMonitor>().Add("healing", ctx => ctx.GetInstance<IHealingMonitor>());
    }

    private static ServiceHeartbeatMonitor BuildHeartbeatMonitor(IContext ctx)
    {
        var messageAggregator = ctx.GetInstance<IMessageAggregator>();
        // Task-pool scheduler, so heartbeat timeouts run on pool threads.
        var scheduler = TaskPoolScheduler.Default;
        return new ServiceHeartbeatMonitor(messageAggregator, scheduler);
    }

    private static HealingMonitor BuildHealingMonitor(IContext ctx)
    {
        // Resolving this first builds ServiceMonitor and its heartbeat monitor before
        // HealingMonitor subscribes to its availability.
        var serviceMonitor = ctx.GetInstance<IServiceMonitor>();
        var scheduler = TaskPoolScheduler.Default;
        var messageBroker = ctx.GetInstance<IMessageAggregator>();
        var healingClient = ctx.GetInstance<IHealingClient>();
        return new HealingMonitor(serviceMonitor, scheduler, messageBroker, healingClient);
    }

    /// <summary>
    /// Written with the namespace path because, inside InTouch.ServiceMonitor, the bare name
    /// ServiceMonitor resolves to that namespace rather than the class.
    /// </summary>
    private static ServiceMonitor.Monitor.Service.ServiceMonitor BuildServiceMonitor(IContext ctx)
    {
        var scheduler = TaskPoolScheduler.Default;
        var windowsServiceManager = ctx.GetInstance<IWindowsServiceManager>();
        var heartbeatMonitor = ctx.GetInstance<IServiceHeartbeatMonitor>();
        return new ServiceMonitor.Monitor.Service.ServiceMonitor(windowsServiceManager, heartbeatMonitor, scheduler);
    }

    private static ServerMonitor BuildServerMonitor(IContext ctx)
    {
        var scheduler = TaskPoolScheduler.Default;
        var networkStatusMonitor = ctx.GetInstance<INetworkAvailabilityMonitor>();
        var dataServicesClient = ctx.GetInstance<IDataServicesClient>();
        return new ServerMonitor(networkStatusMonitor, dataServicesClient, scheduler);
    }

    private static MessagingBrokerMonitor BuildMessagingBrokerMonitor(IContext ctx)
    {
        var scheduler = TaskPoolScheduler.Default;
        var windowsServiceManager = ctx.GetInstance<IWindowsServiceManager>();
        return new MessagingBrokerMonitor(scheduler, windowsServiceManager);
    }
}
