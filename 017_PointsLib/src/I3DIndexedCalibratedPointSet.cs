namespace PointsLib
{
    /// <summary>
    /// A calibrated point set whose points can also be read by index.
    /// </summary>
    public interface I3DIndexedCalibratedPointSet<T> : I3DCalibratedPointSet<T>, I3DIndexedPointSet<T> where T : I3DCoordinate
    {
    }
}
