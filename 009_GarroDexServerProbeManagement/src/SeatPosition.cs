namespace GarroDex.Server.ProbeManagement
{

    /// <summary>
    /// None is 0, which makes it the default value.
    /// </summary>
    public enum SeatPosition
    {
        None = 0,
        Front = 1,
        Top = 2
    }

}
