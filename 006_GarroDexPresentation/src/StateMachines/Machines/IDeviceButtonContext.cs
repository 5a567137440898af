using System;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.StateMachines.States;

namespace GarroDex.Presentation.StateMachines.Machines
{
    /// <summary>
    /// Create a state machine to handle GarroDex button input events.
    /// </summary>
    public interface IDeviceButtonContext : IDomainObject
    {
        /// <summary>
        /// Gets the <see cref="IState{T}"/> representing the current button state.
        /// </summary>
        IState<IDeviceButtonContext> ButtonState { get; }

        /// <summary>
        /// Raised when button is pressed (down and released without further action).
        /// </summary>
        event EventHandler<ArmButtonEventArgs> ButtonPressed;

        /// <summary>
        /// Raised when action button continues to be pressed after 500ms
        /// </summary>
        event EventHandler<ArmButtonEventArgs> ButtonPressAndHold;

        /// <summary>
        /// Handles button button-down and button-up actions.
        /// </summary>
        /// <param name="isPressed">True if button-down, false if button-up.</param>
        /// <param name="actionDateTime">Time of button event</param>
        void HandleAction(bool isPressed, DateTime actionDateTime);

        /// <summary>
        /// Resets button to default state (Ready/no events pending)
        /// </summary>
        void ResetButtonState();

        /// <summary>
        /// Set new state for <see cref="ButtonState"/>.
        /// </summary>
        /// <param name="newState">New button state.</param>
        void UpdateButtonState(IState<IDeviceButtonContext> newState);

        /// <summary>
        /// Request to immediately raise <see cref="ButtonPressed"/> event.
        /// </summary>
        /// <param name="raiseDateTime">The time the event should occur</param>
        void RaisePressEvent(DateTime raiseDateTime);

        /// <summary>
        /// Request to immediately raise <see cref="ButtonPressAndHold"/> event.
        /// </summary>
        /// <param name="raiseDateTime">The time the event should occur</param>
        void RaisePressAndHoldEvent(DateTime raiseDateTime);
    }
}
