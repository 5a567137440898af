using GDPR.Ux;
using StructureMap;
using ILogger = Velnonor.Logging.ILogger;

namespace InTouch.App.Services.Dialogs
{
    /// <summary>
    /// Both dialogs (and the consent client the usage-data dialog shows) are transient, so every resolution gets a fresh instance with its own state.
    /// </summary>
    public class DialogsRegistry : Registry
    {
        public DialogsRegistry()
        {
            For<IUltimateCustomerExperienceDialog>().Use<UltimateCustomerExperienceDialog>().Transient();
            For<IChannelSelector>().Use<ChannelSelector>().Transient();
            For<IGDPRClient>().Use(ctx => new GDPRClientFactory(ctx.GetInstance<ILogger>()).Create()).Transient();
        }
    }
}
