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
        UNKNOWN,

        // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
        SEAT_NONE = None,
        SEAT_FRONT = Front,
        SEAT_TOP = Top
    }
}
