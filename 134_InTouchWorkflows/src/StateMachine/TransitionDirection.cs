/*
 * Progression (0) moves a machine forward and Compensation (1) moves it back.
 */
namespace InTouch.Workflows.StateMachine
{
    public enum TransitionDirection : int
    {
        Progression,
        Compensation
    }
}
