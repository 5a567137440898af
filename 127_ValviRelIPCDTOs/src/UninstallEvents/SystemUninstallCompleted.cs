using InTouch.DTO;
using InTouch.DTO.IPC;

namespace InTouch.IPC.DTOs.UninstallEvents
{
    /// <summary>
    /// Notification that the system is completing the uninstallation
    /// </summary>
    [System.Serializable]
    public class SystemUninstallCompleted : IQueueMessage
    {
        /// <summary>
        /// Status code informing whether the uninstallation was successful
        /// </summary>
        public OperationExitCodeEnum ExitCode { get; }

        /// <inheritdoc cref="SystemUninstallCompleted" />
        public SystemUninstallCompleted(OperationExitCodeEnum exitCode)
        {
            // The value is stored as passed and is not checked against the enum's defined values,
            // so a receiver can see an undefined exit code.
            this.ExitCode = exitCode;
        }
    }
}
