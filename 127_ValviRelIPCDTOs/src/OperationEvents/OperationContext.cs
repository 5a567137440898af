/*
 * Defines six serializable operation kinds, numbered from zero in declared order.
 */
namespace InTouch.IPC.DTOs.OperationEvents
{
    [System.Serializable]
    public enum OperationContext
    {
        /// <summary>
        /// Install is 0, so an unset value reads as Install.
        /// </summary>
        Install,
        Uninstall,
        Repair,
        Update,
        Healing,
        Resume
    }
}
