using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.StateMachines.States
{
    /// <summary>
    /// Handles the state for general button behavior.
    /// </summary>
    /// <typeparam name="T">Device actions.</typeparam>
    public interface IState<T> where T : IDomainObject
    {
        /// <summary>
        /// Handle a device action.
        /// </summary>
        /// <param name="action">Action to handle.</param>
        /// <param name="context">New context.</param>
        void HandleAction(Actions.IAction action, T context);
    }
}
