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
