namespace InTouch.Workflows.Services.Configurations;

/// <summary>
/// Holds mutable per-operation state, so the flag is only meaningful while one operation runs.
/// </summary>
public class HealingConfigurationsProvider : IHealingConfigurationsProvider, IHealingConfigurationsLoader
{
    /// <summary>
    ///     Tells whether the windows service was upgraded during the execution of the current operation
    /// </summary>
    public bool ServiceUpgraded { get; set; }
}
