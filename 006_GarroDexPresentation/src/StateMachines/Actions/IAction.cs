namespace GarroDex.Presentation.StateMachines.Actions
{
    /// <summary>
    /// An input a state machine's state handles.
    /// </summary>
    public interface IAction
    {
    }
}
