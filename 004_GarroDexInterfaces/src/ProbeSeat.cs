namespace GarroDex.Interfaces
{
    /// <summary>
    /// None is 0, the default when no seat is set.
    /// </summary>
    public enum ProbeSeat
    {
        None,
        Front,
        Top,
        UNKNOWN
    }
}
