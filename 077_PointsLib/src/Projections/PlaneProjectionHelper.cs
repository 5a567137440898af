using System;
using MathsLib;
using PointsLib.Maths;
using PointsLib.Monitoring;

namespace PointsLib.Projections
{
    /// <summary>
    /// Container for projecting points representing a plane
    /// </summary>
    public class PlaneProjectionHelper
    {
        private I3DPointSet<IMonitorable> _plane_points;

        /// <summary>
        /// Initializes a new instance of the PlaneProjectionHelper class
        /// </summary>
        /// <param name="plane_points">The points representing a plane</param>
        public PlaneProjectionHelper(I3DPointSet<IMonitorable> plane_points)
        {
            if (plane_points == null)
            {
                throw new ArgumentNullException("plane_points");
            }

            this._plane_points = plane_points;
        }
        /// <summary>
        /// Gets the plane which is the best fit to the points
        /// </summary>
        /// <returns>The best fit plane</returns>
        public OrientedPlane GetPlane()
        {
            Maths.Plane plane = Maths.PlaneFitting.FitPlaneToPoints(this._plane_points);

            // The normal is flipped when it points the same way as the point on the plane seen
            // from the origin, so it always faces the origin.
            if (plane.PointOnPlane.AsVector3d().Normalised.Dot(plane.Normal) > 0)
            {
                plane = Maths.Plane.CreateFlippedPlane(plane);
            }

            Vector3d xhat;

            // Z is projected into the plane; when the plane is nearly horizontal this leaves a
            // tiny vector, so below 0.01 Y is used as the in plane X direction instead.
            Vector3d non_projected_zhat = MathsLib.Vector3d.Zhat - (plane.Normal.Dot(MathsLib.Vector3d.Zhat) * plane.Normal);
            if (non_projected_zhat.Magnitude > 0.01)
            {
                // Crossing the in plane up direction with the normal gives a horizontal in plane X
                // axis.
                xhat = non_projected_zhat.Normalised.Cross(plane.Normal);
            }
            else
            {
                xhat = MathsLib.Vector3d.Yhat;
            }

            return new OrientedPlane(plane.PointOnPlane, plane.Normal, xhat);
        }
    }
}
