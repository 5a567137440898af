namespace PointsLib.Navigation
{
    /// <summary>
    /// Marks a coordinate that places something in space; every point contract derives from it.
    /// </summary>
    public interface IGeoCoordinate
    {
    }
}
