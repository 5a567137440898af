namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Enumerator state representing the state of an operation after finishing
    /// </summary>
    [System.Serializable]
    public enum OperationState
    {
        /// <summary>
        /// Success
        /// </summary>
        Success,
        
        /// <summary>
        /// Operation was manually halted
        /// </summary>
        Halted,
        
        /// <summary>
        /// Operation failed to complete
        /// </summary>
        Failed
    }
}
