using StructureMap;

namespace InTouch.App.Services.Dialogs
{
    /// <summary>
    /// Both dialogs are transient, so every resolution gets a fresh instance with its own state.
    /// </summary>
    public class DialogsRegistry : Registry
    {
        public DialogsRegistry()
        {
            For<IUltimateCustomerExperienceDialog>().Use<UltimateCustomerExperienceDialog>().Transient();
            For<IChannelSelector>().Use<ChannelSelector>().Transient();
        }
    }
}
