/*
 * Serializable 3D coordinate whose components live in one internal vector.
 */
using MathsLib;

namespace PointsLib
{
    [System.Serializable]
    public partial class Point3D : I3DCoordinate
    {
        internal Vector3d vector;
    }
}
