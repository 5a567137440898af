/*
 * Shared base for timed button states; it gives them an 800 ms press-and-hold delay that their
 * constructors may override.
 */
namespace GarroDex.Presentation.StateMachines.States
{
    using Actions;
    using Machines;

    public abstract class ButtonState : IState<IDeviceButtonContext>
    {
        public int PressAndHoldDelay { get; protected set; } = 800; // Magic number

        public abstract void HandleAction(IAction action, IDeviceButtonContext context);
    }
}
