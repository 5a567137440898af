/*
 * Models a plane as a point plus a unit normal, and finds where lines or rays meet it. The public
 * queries all go through one signed-distance formula, which sets how far to step along a
 * direction.
 */
using System;
using MathsLib;

namespace PointsLib.Maths
{
    [Serializable]
    public partial class Plane
    {
        internal I3DCoordinate planePoint;
        internal Vector3d normalisedNormal;

        public Vector3d Normal => normalisedNormal;

        public I3DCoordinate PointOnPlane => planePoint;

        public double SignedDistanceInDirectionToPlane<a>(a point, Vector3d direction) where a : I3DCoordinate
            => signedDistanceInDirectionTo(point, direction);

        public I3DCoordinate CrossingPoint<a>(a point, Vector3d direction) where a : I3DCoordinate => crossingPoint1(point, direction);

        public I3DCoordinate CrossingPoint(Line line) => crossingPoint1(line.anchorPoint, line.directionVector);

        public I3DCoordinate NearestPointOnPlaneTo(I3DCoordinate point) => crossingPoint1(point, normalisedNormal);

        public static Plane CreateFlippedPlane(Plane plane) => new Plane(plane.planePoint, -plane.normalisedNormal);

        /// <summary>
        /// Solves n·(planePoint − point) / n·direction, so the result counts multiples of
        /// direction, not plain length. Example: plane z=2 with normal (0,0,1), point at the origin
        /// and direction (0,0,2) gives 2/2 = 1. A direction parallel to the plane makes the divisor
        /// zero.
        /// </summary>
        internal double signedDistanceInDirectionTo<a>(a point, Vector3d direction) where a : I3DCoordinate => 
            normalisedNormal.Dot(planePoint.AsVector3d() - (Vector3d)point.AsVector3d()) / normalisedNormal.Dot(direction);

        internal I3DCoordinate crossingPoint1<a>(a point, Vector3d direction) where a : I3DCoordinate
        {
            var dist = signedDistanceInDirectionTo(point, direction);
            // With a unit normal as the direction, as NearestPointOnPlaneTo passes, this is the
            // foot of the perpendicular.
            return new Point3D((Vector3d)point.AsVector3d() + direction * dist);
        }

        /// <summary>
        /// Scales the point's position vector out to the plane, along the ray from the origin.
        /// Example: plane z=2 and point (1,0,1) give 2/1, so the result is (2,0,2).
        /// </summary>
        internal I3DCoordinate crossingPoint2<a>(a point) where a : I3DCoordinate
        {
            var distance = normalisedNormal.Dot(planePoint.AsVector3d()) / normalisedNormal.Dot(point.AsVector3d());
            return new Point3D((Vector3d)point.AsVector3d() * distance);
        }
    }
}
