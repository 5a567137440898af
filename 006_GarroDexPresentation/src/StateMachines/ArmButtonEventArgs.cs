/*
 * Immutable event payload naming which arm button fired and the timestamp attached to that press
 * or hold event.
 */
using System;

namespace GarroDex.Presentation.StateMachines
{
    public class ArmButtonEventArgs : EventArgs
    {
        public ArmButtonType Button { get; private set; }

        public DateTime RaiseDateTime { get; private set; }

        public ArmButtonEventArgs(ArmButtonType button, DateTime raiseDateTime)
        {
            this.Button = button;
            this.RaiseDateTime = raiseDateTime;
        }
    }
}
