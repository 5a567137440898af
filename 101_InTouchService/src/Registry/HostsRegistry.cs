/*
 * StructureMap registries for the service host: one wires shared host components, and the other
 * makes the shared logging registry log as the InTouch user.
 */
using InTouch.Configurations.Host;
using InTouch.Logging;
using InTouch.OperatingSystem;
using InTouch.Service.Flow;
using InTouch.Service.Host.Common;

namespace InTouch.Service.Registry {
  public class HostCommonRegistry : global::StructureMap.Registry {
    public HostCommonRegistry() {
      // Resolved through a lambda, so the factory's static Client is read each time an instance is
      // built rather than once at registration.
      For<Velnonor.Licensing.InTouchClient.ILicenseInfoClient>().Use(() => Velnonor.Licensing.InTouchClient.LicenseInfoClientFactory.Client);
      For<IInTouchMonitor>().Use<InTouchMonitor>().Singleton();
      For<Flow.Messaging.IMessagingBrokerWatcher>().Use<Flow.Messaging.MessagingBrokerWatcher>().Singleton();
    }
  }

  public class LoggingRegistry : InTouch.Logging.LoggingRegistry {
    public LoggingRegistry(bool attachConsoleLogger) : base(attachConsoleLogger) { }
    protected override LoggingUserStrategy UserStrategy => LoggingUserStrategy.LogAsInTouchUser;
  }
}
