/*
 * Action passed to the button state machine when the button goes down.
 */
using System;

namespace GarroDex.Presentation.StateMachines.Actions
{
    public class ButtonPressed : ButtonAction
    {
        public ButtonPressed(DateTime actionDateTime) : base(actionDateTime)
        {
        }
    }
}
