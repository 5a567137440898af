/*
 * Adds lookup by position to the container-backed 3D point set: the explicit indexer passes the
 * index and the shared point container to PointContainerUtils.pointAtIndex.
 */
namespace PointsLib
{
    [System.Serializable]
    internal partial class ContainerIndexedPointSet3D<a> : global::PointsLib.ContainerPointSet3D<a>, global::PointsLib.I3DIndexedPointSet<a>
        where a : I3DCoordinate
    {
        a global::PointsLib.I3DIndexedPointSet<a>.this[int index]
        {
            get
            {
                return PointContainerUtils.pointAtIndex<a>(index, pointContainer);
            }
        }
    }
}
