/*
 * Common base for button actions; it fixes the action's timestamp at construction.
 */
using System;

namespace GarroDex.Presentation.StateMachines.Actions
{
    public abstract class ButtonAction : IAction
    {
        protected ButtonAction(DateTime actionDateTime)
        {
            ActionDateTime = actionDateTime;
        }

        public DateTime ActionDateTime { get; private set; }
    }
}
