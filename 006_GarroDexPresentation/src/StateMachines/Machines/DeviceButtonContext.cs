/*
 * Holds the state machine for one arm button. Raw readings enter through HandleAction as press or
 * release actions and go to the current state, which replaces itself via UpdateButtonState and
 * calls back RaisePressEvent or RaisePressAndHoldEvent. The machine starts in ButtonIdle with the
 * last reading taken as released, and reset returns it there.
 */
using GarroDex.Presentation.StateMachines.Actions;
using GarroDex.Presentation.StateMachines.States;
using System;

namespace GarroDex.Presentation.StateMachines.Machines
{
    public class DeviceButtonContext : IDeviceButtonContext
    {
        /// <summary>
        /// Repeated readings are dropped, so states only ever see press and release actions that
        /// alternate.
        /// </summary>
        private bool _previousActionWasPressed;

        public DeviceButtonContext(ArmButtonType buttonType)
        {
            ButtonType = buttonType;
            Initialize();
        }

        public IState<IDeviceButtonContext> ButtonState { get; private set; }

        public ArmButtonType ButtonType { get; }

        public event EventHandler<ArmButtonEventArgs> ButtonPressed;

        public event EventHandler<ArmButtonEventArgs> ButtonPressAndHold;

        /// <summary>
        /// The tracker starts false, so a release that arrives first is dropped; the sequence
        /// press, release, release forwards only the first two. Do not call this after Dispose,
        /// which leaves ButtonState null.
        /// </summary>
        public void HandleAction(bool isPressed, DateTime actionDateTime)
        {
            if (_previousActionWasPressed == isPressed)
            {
                // Do not repeat the same action (Button press/ Button release)
                return;
            }

            _previousActionWasPressed = isPressed;
            ButtonState.HandleAction(isPressed ? (IAction)new ButtonPressed(actionDateTime) : new ButtonReleased(actionDateTime), this);
        }

        public void ResetButtonState()
        {
            ResetCurrentButtonInfo();
            Initialize();
        }

        public void UpdateButtonState(IState<IDeviceButtonContext> newState)
        {
            ButtonState = newState;
        }

        public void RaisePressEvent(DateTime raiseDateTime)
        {
            ButtonPressed?.Invoke(this, new ArmButtonEventArgs(ButtonType, raiseDateTime));
        }

        public void RaisePressAndHoldEvent(DateTime raiseDateTime)
        {
            ButtonPressAndHold?.Invoke(this, new ArmButtonEventArgs(ButtonType, raiseDateTime));
        }

        private void Initialize()
        {
            _previousActionWasPressed = false;
            UpdateButtonState(new ButtonIdle());
        }

        /// <summary>
        /// Stops the timer of a ButtonPress or ButtonPressAndHold state. ButtonIdle has no pending
        /// work, so the cast gives null and nothing runs.
        /// </summary>
        private void ResetCurrentButtonInfo()
        {
            (ButtonState as IStateCancelPendingTasks)?.CancelPendingTasks();
            ButtonState = null;
        }

        public bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ResetCurrentButtonInfo();
            }
        }

        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            Disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
