/*
 * Outcomes of launching system healing, with API alias names sharing their values, plus the
 * healing manager contract.
 */
using System.Threading.Tasks;

namespace InTouch.Workflows.Services.OperationManager
{
    public enum SystemHealingStatus
    {
        Launched,
        OngoingOperations,
        AlreadyRunning,
        Failed,

        // Names the healing API uses for the same outcomes.
        HealLaunched = Launched,
        InterruptedByOperation = OngoingOperations,
        HealAlreadyRunning = AlreadyRunning,
        NotLaunched = Failed
    }

    public interface IHealingManager
    {
        /// <summary>
        /// Launches healing and reports one of the outcomes above; the optional flag can disable
        /// upgrade mode.
        /// </summary>
        Task<SystemHealingStatus> LaunchSystemHealing(bool disableUpgradeMode = false);

        bool IsHealRunning { get; }

        /// <summary>
        /// Write-only switch that callers use to allow or block healing.
        /// </summary>
        bool CanHealSystem { set; }
    }
}
