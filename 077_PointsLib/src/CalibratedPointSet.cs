/*
 * Factory methods that reject a null argument and wrap a point set in a calibrated set, with or
 * without an index.
 */
namespace PointsLib
{
    public static class CalibratedPointSet
    {
        public static I3DCalibratedPointSet<T> CreateCalibratedPointSet<T>(I3DPointSet<T> pointset)
        where T : IDeepCloneable3DCoordinate<T>
        {
            if (pointset == null) throw new System.ArgumentNullException("pointset");
            return new CalibatedPointSet3D<T>(pointset);
        }
        public static I3DIndexedCalibratedPointSet<T> CreateIndexedCalibratedPointSet<T>(I3DIndexedPointSet<T> pointset)
        where T : IDeepCloneable3DCoordinate<T>
        {
            if (pointset == null) throw new System.ArgumentNullException("pointset");
            return new IndexedCalibatedPointSet3D<T>(pointset);
        }
        public static I3DIndexedCalibratedPointSet<T> CreateIndexedCalibratedPointSet<T>(I3DCalibratedPointSet<T> pointset)
        where T : IDeepCloneable3DCoordinate<T>
        {
            if (pointset == null) throw new System.ArgumentNullException("pointset");
            // Rebuilds an indexed set from the untransformed source and then copies the transform.
            // The object initializer runs after the constructor, so the points are first passed
            // through with identity and then transformed again. RotationMatrix on the new set
            // reads as identity, because only the 4x4 matrix is copied.
            return new IndexedCalibatedPointSet3D<T>(pointset.UncalibratedSet.AsI3DIndexedPointSet()) { TransformationMatrix = pointset.TransformationMatrix };
        }
    }
}
