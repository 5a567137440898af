/*
 * Extends a plane with two in-plane unit axes, u and v, and builds copies of a plane that face the
 * opposite way about the same point.
 */
using System;
using MathsLib;

namespace PointsLib.Maths
{
    [Serializable]
    public partial class OrientedPlane : Plane
    {
        internal Vector3d u, v;

        public Vector3d U_UnitVector => u;

        public Vector3d V_UnitVector => v;

        /// <summary>
        /// Negates both the normal and u, and keeps the same plane point.
        /// </summary>
        public static OrientedPlane CreateFlippedPlane_VInvariant(OrientedPlane plane)
        {
            return new OrientedPlane(plane.planePoint, -plane.normalisedNormal, -plane.u);
        }

        /// <summary>
        /// Negates only the normal and keeps u as it is.
        /// </summary>
        public static OrientedPlane CreateFlippedPlane_UInvariant(OrientedPlane plane)
        {
            return new OrientedPlane(plane.planePoint, -plane.normalisedNormal, plane.u);
        }
    }
}
