/*
 * Maps a 3D point into N-dimensional coordinates relative to an oriented plane, using a stored
 * matrix.
 */
using System;
using System.Linq;
using MathsLib;
using PointsLib.Maths;

namespace PointsLib
{
    [Serializable]
    public partial class OrthographicCustomHelper
    {
        internal OrientedPlane plane;
        internal double[,] array;
        internal RealMatrix matrix;

        public VectorNd Solution(I3DCoordinate point)
        {
            // Measuring from the plane point makes that point map to the zero vector.
            var offset = new VectorNd((point.AsVector3d() - plane.planePoint.AsVector3d()).Elements.ToArray());
            return matrix * offset;
        }
    }
}
