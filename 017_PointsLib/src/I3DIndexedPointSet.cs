/*
 * 3D point set that also gives read-only access to its points by integer index.
 */
using MathsLib;
using System.Collections;
using System.Collections.Generic;

namespace PointsLib
{
    public interface I3DIndexedPointSet<out T> : I3DPointSet<T>, IEnumerable<T> where T : I3DCoordinate
    {
        T this[int idx] { get; }
    }
}
