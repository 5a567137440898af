/*
 * State held while the button stays down past the press delay. It raises a hold event at once on
 * entry and again each time its repeating timer elapses, every 800 ms by default, until a release
 * stops the timer and returns the machine to ButtonIdle. A button held 2 s after entering this
 * state therefore gives the entry event plus two timed ones.
 */
namespace GarroDex.Presentation.StateMachines.States
{
    using Actions;
    using Machines;
    using System;
    using System.Timers;

    public class ButtonPressAndHold : ButtonState, IStateCancelPendingTasks
    {
        private readonly IDeviceButtonContext _context;
        private readonly Timer _pressAndHoldTimer;

        public ButtonPressAndHold(
            IDeviceButtonContext context, 
            int overridePressAndHoldDelay)
        {
            PressAndHoldDelay = overridePressAndHoldDelay;
            _context = context;
            _pressAndHoldTimer = new Timer();
            _pressAndHoldTimer.Elapsed += ExecutePressAndHoldAction;
            _pressAndHoldTimer.Interval = PressAndHoldDelay;
            _pressAndHoldTimer.Start();

            ExecutePressAndHoldAction(this, null);
        }

        public ButtonPressAndHold(
            IDeviceButtonContext context)
        {
            _context = context;
            _pressAndHoldTimer = new Timer();
            _pressAndHoldTimer.Elapsed += ExecutePressAndHoldAction;
            _pressAndHoldTimer.Interval = PressAndHoldDelay;
            _pressAndHoldTimer.Start();

            ExecutePressAndHoldAction(this, null);
        }

        public override void HandleAction(IAction action, IDeviceButtonContext context)
        {
            if (!(action is ButtonReleased))
            {
                return;
            }

            StopPressAndHoldCheck();
            context.UpdateButtonState(new ButtonIdle());
        }

        public void CancelPendingTasks()
        {
            StopPressAndHoldCheck();
        }

        private void StopPressAndHoldCheck()
        {
            _pressAndHoldTimer.Stop();
        }

        /// <summary>
        /// Each event carries the current time rather than the original press time. On timer ticks
        /// this runs on a thread-pool thread, so subscribers are called off the UI thread.
        /// </summary>
        private void ExecutePressAndHoldAction(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            _context.RaisePressAndHoldEvent(DateTime.Now);
        }
    }
}
