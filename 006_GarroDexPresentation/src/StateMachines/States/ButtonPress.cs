/*
 * State entered on a press; it decides between a short press and press-and-hold. A timer started
 * in the constructor races the release. A release before the delay elapses returns the machine to
 * ButtonIdle and raises a press event stamped with the original press time. If the delay elapses
 * first, the timer thread hands the machine to ButtonPressAndHold. With the default 800 ms, a
 * release after 300 ms gives a press event and a release after 1 s does not.
 */
using GarroDex.Presentation.StateMachines.Actions;
using GarroDex.Presentation.StateMachines.Machines;
using System.Timers;

namespace GarroDex.Presentation.StateMachines.States
{
    public class ButtonPress : ButtonState, IStateCancelPendingTasks
    {
        private readonly IDeviceButtonContext _context;
        private readonly ButtonAction _action;
        private readonly Timer _pressAndHoldTimer;
        /// <summary>
        /// Serializes the release path and the timer's Elapsed handler, which runs on a thread-pool
        /// thread, so exactly one of them decides the outcome.
        /// </summary>
        private readonly object _transitionLock = new object();
        private bool _released;
        private ButtonPressAndHold _pressAndHold;

        public ButtonPress(
            IDeviceButtonContext context,
            ButtonAction action,
            int overridePressAndHoldDelay)
        {
            PressAndHoldDelay = overridePressAndHoldDelay;
            _context = context;
            _action = action;
            _pressAndHoldTimer = new Timer();
            _pressAndHoldTimer.Elapsed += ExecutePressAndHoldValidation;
            _pressAndHoldTimer.Interval = PressAndHoldDelay;
            _pressAndHoldTimer.Start();
        }

        public ButtonPress(
            IDeviceButtonContext context,
            ButtonAction action)
        {
            _context = context;
            _action = action;
            _pressAndHoldTimer = new Timer();
            _pressAndHoldTimer.Elapsed += ExecutePressAndHoldValidation;
            _pressAndHoldTimer.Interval = PressAndHoldDelay;
            _pressAndHoldTimer.Start();
        }

        public override void HandleAction(IAction action, IDeviceButtonContext context)
        {
            if (!(action is ButtonReleased))
            {
                return;
            }

            lock (_transitionLock)
            {
                // The timer got the lock first and already moved to press-and-hold, so the
                // release belongs to that state.
                if (_pressAndHold != null)
                {
                    _pressAndHold.HandleAction(action, context);
                    return;
                }

                // Setting _released inside the lock lets a timer tick already queued for this
                // state see the flag and return instead of entering press-and-hold.
                _released = true;
                StopPressAndHoldValidation();
                context.UpdateButtonState(new ButtonIdle());
            }
            // Raised after the lock is released, so subscriber code never runs while the timer
            // thread may be waiting on the lock.
            context.RaisePressEvent(_action.ActionDateTime);
        }

        public void CancelPendingTasks()
        {
            StopPressAndHoldValidation();
        }

        private void StopPressAndHoldValidation()
        {
            _pressAndHoldTimer.Stop();
        }

        private void ExecutePressAndHoldValidation(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            lock (_transitionLock)
            {
                if (_released)
                {
                    return;
                }

                // Stopping first keeps the repeating timer from firing again. ButtonPressAndHold
                // raises its first hold event from its own constructor.
                _pressAndHoldTimer.Stop();
                _pressAndHold = new ButtonPressAndHold(_context);
                _context.UpdateButtonState(_pressAndHold);
            }
        }
    }
}
