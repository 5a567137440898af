/*
 * Resting state: it ignores everything except a press, which moves the machine into ButtonPress
 * carrying that press's action and timestamp.
 */
namespace GarroDex.Presentation.StateMachines.States
{
    using Actions;
    using Machines;

    public class ButtonIdle : IState<IDeviceButtonContext>
    {
        public void HandleAction(IAction action, IDeviceButtonContext context)
        {
            if (!(action is ButtonPressed))
            {
                return;
            }

            context.UpdateButtonState(new ButtonPress(context, (ButtonAction) action));
        }
    }
}
