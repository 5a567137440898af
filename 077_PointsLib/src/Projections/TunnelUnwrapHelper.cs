using System;
using System.Linq;
using MathsLib;
using PointsLib.DataStructures;
using PointsLib.Maths;
using PointsLib.Monitoring;
using System.Collections.Generic;
using LocalisationLib;

namespace PointsLib.Projections
{
    /// <summary>
    /// This class is a helper functions for TunnelEstimatedRadiusBasedOnNormalsPipelineStep and TunnelUnwrapBasedOnNormalsPipelineStep
    /// The use of SVD helps from preventing deviation that can result from non tunnel points that may exist in the points
    /// </summary>
    public static class TunnelUnwrapHelper
    {
        #region Main Tunnel Helper Functions

        /// <summary>
        /// Aproximates the primary axis of the tunnel using svd
        /// </summary>
        /// <param name="points"> The points that form the tunnel</param>
        /// <returns> the primary and the secondary directions relative to the catenary</returns>
        public static TunnelAxesContiner findPrimaryAxisAndSecondary(I3DPointSet<IMonitorable> points, double neighbourh_radius)
        {
            /// 1) Create a spatial tree from a random subset of the points
            ISpatialTree<IMonitorable> tree = points.OrderBy(pt => Guid.NewGuid()).Take(50000).AsI3DPointSet().SpatiallyPartionAtScale(0.1);

            /// 2) Estimate the local scan surface normal vectors for a random subset of the scan 
            // because Z esitmations are misleading for overlapping scans we neen another way of approximatig the normal vector
            // to achieve that we need fit a plane to the K nearest neighbours and take its normal vector 
            List<Vector3d> plane_normals =
                points.AsParallel()
                      .Select(lp =>
                                  {
                                      // Extract a local region around the point
                                      IEnumerable<IMonitorable> Localeneiborhood = tree.FindKNearestNeighboursToPointWithinD(lp, 15, neighbourh_radius);

                                      // A plane fit needs at least three points, so points with
                                      // fewer neighbours within the radius are dropped.
                                      if (Localeneiborhood.Take(3).Count() > 2) // we must have 3 points to conduct a fit
                                      {
                                          return PlaneFitting.FitNormalToPoints(Localeneiborhood.AsI3DPointSet());
                                      }
                                      return null;

                                  })
                              .Where(vec => vec != null).ToList();
            /// 3) Creat pairs of normal vectors and take their cross-product to estimate the tunnel axis
            // IMPORTANT first we is to re-sort the normals vectors in random order so when we zip the normal vectors to create a list of arthogonal pairs 
            // the cross products of the vectors will give us arthogonal vectors giving us a better estimatin of the major axis of the tunnel
            // we should note that because we are using the cross product the two vectors need to be non-parallel
            List<Vector3d> plane_normals_1 = plane_normals.AsParallel().OrderBy(vc => Guid.NewGuid()).ToList();
            // Each normal is paired with a random other one; pairs that are close to parallel give
            // near zero vectors that add little to the fit.
            List<Vector3d> axes = plane_normals.AsParallel().Zip(plane_normals_1.AsParallel(), (nr1, nr2) => nr1.Cross(nr2)).ToList();
            
            /// 4) We perform svd to compute the principle axis of the tunnel
            // Centre data
            I3DPointSet<I3DCoordinate> axes_as_points = axes.Select(a => (I3DCoordinate)CoordinateFactory.Create3DCartesian(a)).AsI3DPointSet<I3DCoordinate>();            
            // The matrix of centred axis vectors is used as a covariance, so the singular vector
            // with the largest singular value is the dominant axis direction.
            RealMatrix axes_matrix = RealMatrix.FromRowVectors(axes_as_points.Select(pt => new[] { pt.X - axes_as_points.MeanX, pt.Y - axes_as_points.MeanY, pt.Z - axes_as_points.MeanZ }));
            //* We apply SVD here, to approximate the tunnel axes at the major direction and sceondary direction
            RealSingularValueDecomposition svd = (axes_matrix.Transpose * axes_matrix).GetSingularValueDecomposition();
            //* we store the values in a list then take the max values 
            List<double> sv_vals = svd.SingularValues.DiagonalElements.ToList();

            //* We take the first maximun value, it should give us an approximation of the major axis
            double maxRadiusSVDVal = sv_vals.Max();
            //* we retrieve the associated vector
            VectorNd maxRadiusSVDVec = svd.LeftSingularVectors.GetColumnVector(svd.SingularValues.DiagonalElements.IndexOf(maxRadiusSVDVal));
            //* we set the major axis of our tunnel
            Vector3d maxRadius = new Vector3d(maxRadiusSVDVec[0], maxRadiusSVDVec[1], maxRadiusSVDVec[2]).Normalised;
            //* we remove this value from the list
            sv_vals.Remove(maxRadiusSVDVal);

            //* we take second maximun value, it should give us an approximation of the secoondary axis 
            maxRadiusSVDVal = sv_vals.Max();
            //* we retrieve the associated vector
            VectorNd secondMaxRadiusSVDVec = svd.LeftSingularVectors.GetColumnVector(svd.SingularValues.DiagonalElements.IndexOf(maxRadiusSVDVal));
            //* we set the minor axis of our tunnel
            Vector3d secondaryAxe = new Vector3d(secondMaxRadiusSVDVec[0], secondMaxRadiusSVDVec[1], secondMaxRadiusSVDVec[2]).Normalised;
            //* we remove this value from the list
            sv_vals.Remove(maxRadiusSVDVal);

            ///**************DISCLAIMER THIS IS A HACK***********
            //Right now we have a class that takes the primary and the third/trashy axes, we should order that class to make explicit which one is the axis that represent the 
            //main cone, I can use this to get the primary direction in building the unwrapped image and xyzconume with a fixed primary direction but I am willing to change that 
            //for a maybe more confusing multi directions algorithm (it is more confusing because for now everthing depends on the primary direction which is easier.)
            Vector3d secondaryDirection = (Vector3d.Zhat - maxRadius.Dot(Vector3d.Zhat)*maxRadius).Normalised;            
            
            // The sign of the axis is fixed so that it points towards positive X, which keeps
            // results repeatable from run to run.
            if (maxRadius.Dot(Vector3d.Xhat) < 0)
            {
                maxRadius = -maxRadius;
                secondaryAxe = -secondaryAxe;
            }            
            return new TunnelAxesContiner(maxRadius, secondaryDirection);
        }

        /// <summary>
        /// Computes the tunnel radius as the root mean square distance of the points from the axis
        /// </summary>
        /// <param name="axis">The tunnel axis vector</param>
        /// <param name="centre"> The tunnel centre</param>
        /// <param name="points"> the point set to compute the radius from</param>
        /// <returns> the radius of the tunnel/catenary</returns>
        public static double computeRadius(Vector3d axis, I3DCoordinate centre, I3DPointSet<IMonitorable> points)
        {
            // We first estimate the radius by computing the average distance from our centre to the major axis
            Line centre_line = new Line(centre, axis);
            // The radius is the root mean square distance of the points from the line through the
            // centre along the axis.
            return Math.Sqrt(points.AsParallel().Average(pt => Lines.sqDistance<IMonitorable>(centre_line, pt)));
        }
        #endregion
    }


    /// <summary/>
    public sealed class TunnelAxesContiner
    {
        /// <summary> Gets the axis of the object </summary>
        public Vector3d Axis { get; private set; }

        /// <summary> Gets the sevondary axis of the object </summary>
        public Vector3d ZeroAngleDirection { get; private set; }

        /// <summary>
        /// Initializes a new instance of the TunnelAxesContiner class
        /// </summary>
        /// <param name="axis"> Primary axis of the tunnel ie the axis of the major radius</param>
        /// <param name="zero_angle_direction">Secoondary axis (commonly the z-axis)</param>
        public TunnelAxesContiner(Vector3d axis, Vector3d zero_angle_direction)
        {
            if (axis == null)
            {
                throw new ArgumentNullException("axis");
            }

            if (zero_angle_direction == null)
            {
                throw new ArgumentNullException("zero_angle_direction");
            }

            // Near zero vectors are rejected because they give no direction, and such vectors can
            // come from the normalising above.
            if (axis.Magnitude < 0.000000001)
            {
                throw new ArgumentNullException(Mathematics.MAGNITUDE_VERY_CLOSE_TO_ZERO);
            }

            if (zero_angle_direction.Magnitude < 0.000000001)
            {
                throw new ArgumentNullException(Mathematics.MAGNITUDE_VERY_CLOSE_TO_ZERO);
            }

            this.Axis = axis;
            this.ZeroAngleDirection = zero_angle_direction;
        }
    }
}
