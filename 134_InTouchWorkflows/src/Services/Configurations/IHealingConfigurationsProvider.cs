/*
 * Settable ServiceUpgraded flag, registered as a singleton and shared with the loader interface.
 */
namespace InTouch.Workflows.Services.Configurations
{
    public interface IHealingConfigurationsProvider
    {
        public bool ServiceUpgraded { get; set; }
    }
}
