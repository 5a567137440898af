using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;

namespace PointsLib.Maths.Fitting
{
    /// <summary>
    /// The RotationHillClimbRigidNetwork class tries to mazkise the complementing between two sets of points
    /// by perturbing the rotation of either pointset relative to the other and looking for an
    /// inprovement through a HillClimb type mechanism. The distance between each point in each cloud
    /// is taken esentially, so that the ICP distance metric can be replicated
    /// </summary>
    public class RotationHillClimbRigidNetwork
    {
        private I3DPointSet<I3DCoordinate> _data;
        private I3DPointSet<I3DCoordinate> _starting_guess;

        public I3DPointSet<I3DCoordinate> BestGuess { get; set; }
        public double Residual { get; set; }

        public RotationHillClimbRigidNetwork(I3DPointSet<I3DCoordinate> data, I3DPointSet<I3DCoordinate> initial_points)
        {
            _data = data;
            _starting_guess = initial_points;
            BestGuess = _starting_guess;
        }

        private double computeResidual(Quaternion q_rot)
        {
            return BestGuess
                .Sum
                (
                    bg =>
                    {
                        var vec = (new Quaternion(bg.AsVector3d()).ConjugateBy(q_rot)).ToVector3d();
                        // Every guess point is measured against every data point, so the cost is
                        // O(n*m) per evaluation. This is a sum of Euclidean distances, not of
                        // squared distances.
                        return _data.Sum(pp => (pp.AsVector3d() - vec).Magnitude);
                    }
                );
        }

        private double SquareDistanceResidual(I3DPointSet<I3DCoordinate> guess)
        {
            //Compute the sum of the distances between each guess point and each point in the target
            // this should emulate the error function in ICP
            return _data.Sum
            (
                pp => guess.Sum(gp => (gp.AsVector3d() - pp.AsVector3d()).Magnitude)
            );
        }

        /// <summary>
        /// This gives two candidates, rotating by +z_rot_angle and -z_rot_angle about Z.
        /// </summary>
        private List<Quaternion> MutateZRotation(Quaternion rotataion_to_mutate, Angle z_rot_angle, double max_norm_err = 0.00000001)
        {
            return new List<Quaternion>()
            {
                combineRotationCheckNorm(rotataion_to_mutate, Quaternion.RotationQuaternion(Vector3d.Zhat, z_rot_angle), max_norm_err),
                combineRotationCheckNorm(rotataion_to_mutate, Quaternion.RotationQuaternion(Vector3d.Zhat, -z_rot_angle), max_norm_err)
            };
        }

        private bool converganceTest(double old_residual, double new_residual, double threshold)
        {
            // For old_residual 10 and new_residual 9 this is |0.1| = 0.1. An old_residual of
            // 0 gives infinity or NaN.
            return Math.Abs((old_residual - new_residual) / old_residual) <= threshold;
        }

        private Quaternion combineRotationCheckNorm(Quaternion q, Quaternion dq, double eps)
        {
            var qla = dq * q;
            if (Math.Abs(qla.Magnitude() - 1.0) > eps)
            {
                return qla.Versor();
            }
            else
            {
                return qla;
            }
        }

    }
}
