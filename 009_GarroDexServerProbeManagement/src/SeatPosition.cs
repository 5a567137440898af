namespace GarroDex.Server.ProbeManagement
{

    /// <summary>
    /// None is 0, which makes it the default value.
    /// </summary>
    public enum SeatPosition
    {
        None = 0,
        Front = 1,
        Top = 2,
        /// <summary>
        /// Seat1 and Seat2 are the compensation seats read from the legacy XML file: Seat1 is the
        /// front seat, Seat2 the top seat the laser line probe takes.
        /// </summary>
        Seat1 = Front,
        Seat2 = Top
    }

}
