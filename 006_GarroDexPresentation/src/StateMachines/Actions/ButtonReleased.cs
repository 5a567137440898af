/*
 * Action passed to the button state machine when the button comes up.
 */
using System;

namespace GarroDex.Presentation.StateMachines.Actions
{
    public class ButtonReleased : ButtonAction
    {
        public ButtonReleased(DateTime actionDateTime) : base(actionDateTime)
        {
        }
    }
}
