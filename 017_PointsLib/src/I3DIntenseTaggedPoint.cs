namespace PointsLib
{
    /// <summary>
    /// A point with an 8-bit intensity and a byte tag (e.g. a Livox return).
    /// </summary>
    public interface I3DIntenseTaggedPoint : I3DIntensityPoint, IByteTaggedPoint, IDeepCloneable3DCoordinate<I3DIntenseTaggedPoint>
    {
    }
}
