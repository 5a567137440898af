/*
 * Aligns a comparison point set to a reference set, returning a calibrated set, and can serialise
 * and describe itself.
 */
namespace PointsLib.PointCloudManipulation
{
    public interface IScanToScanAlignmentMethodology<T> where T : IDeepCloneable3DCoordinate<T>
    {
        I3DCalibratedPointSet<T> AlignPointsWithReference(I3DPointSet<T> comparison, I3DPointSet<T> reference);
        string SerialiseToString();
        string DescriptionString { get; }
    }
}
