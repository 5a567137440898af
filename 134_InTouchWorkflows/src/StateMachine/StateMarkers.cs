namespace InTouch.Workflows.StateMachine
{
    /// <summary>
    /// The state a machine starts in, and where compensation ends.
    /// </summary>
    public interface IsInitialState : IsStopState
    {
    }

    /// <summary>
    /// The state progression ends in when every step succeeded.
    /// </summary>
    public interface IsFinalState : IsStopState
    {
    }

    /// <summary>
    /// A state where a run stops.
    /// </summary>
    public interface IsStopState
    {
    }

    /// <summary>
    /// A state reached when a step failed.
    /// </summary>
    public interface IsFailState
    {
    }
}
