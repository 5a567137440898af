namespace GarroDex.Presentation.StateMachines.States
{
    /// <summary>
    /// Cancel pending tasks when invalid state.
    /// </summary>
    public interface IStateCancelPendingTasks
    {
        /// <summary>
        /// Cancel pending tasks when task with invalid state.
        /// </summary>
        void CancelPendingTasks();
    }
}
