using MathsLib;

namespace PointsLib.Maths
{
    // The constructors of Plane and OrientedPlane (their members are in Plane.cs and OrientedPlane.cs).
    public partial class Plane
    {
        /// <summary>
        /// The plane through planePoint with the given normal; the normal is stored normalised.
        /// </summary>
        public Plane(I3DCoordinate planePoint, Vector3d normal)
        {
            this.planePoint = planePoint;
            this.normalisedNormal = normal.Normalised;
        }

        /// <summary>
        /// The plane through three points; its normal is (point2 - point1) × (point3 - point1).
        /// </summary>
        public Plane(I3DCoordinate point1, I3DCoordinate point2, I3DCoordinate point3)
            : this(point1, (point2.AsVector3d() - point1.AsVector3d()).Cross(point3.AsVector3d() - point1.AsVector3d()))
        {
        }
    }

    public partial class OrientedPlane
    {
        /// <summary>
        /// A plane with in-plane unit axes u (along the given direction) and v = normal × u, so
        /// that u, v and the normal are right-handed.
        /// </summary>
        public OrientedPlane(I3DCoordinate planePoint, Vector3d normal, Vector3d u)
            : base(planePoint, normal)
        {
            this.u = u.Normalised;
            this.v = normalisedNormal.Cross(this.u).Normalised;
        }
    }
}
