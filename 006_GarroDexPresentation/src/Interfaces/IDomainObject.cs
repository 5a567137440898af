namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Marks the objects a state machine's states act on.
    /// </summary>
    public interface IDomainObject
    {
    }
}
