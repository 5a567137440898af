/*
 * Settable ServiceUpgraded flag; the registry forwards this interface to the provider singleton.
 */
namespace InTouch.Workflows.Services.Configurations
{
    public interface IHealingConfigurationsLoader
    {
        public bool ServiceUpgraded { get; set; }
    }
}
