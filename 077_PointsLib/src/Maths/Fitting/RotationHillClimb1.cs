using System;
using System.Collections.Generic;
using MathsLib;

namespace PointsLib.Maths.Fitting
{
    /// <summary>
    /// Class attempting a naive hillclimb to find the rotation of a position that minimises a residual
    /// </summary>
    public class RotationHillClimb1
    {
        private readonly I3DPointSet<I3DCoordinate> _points;
        private double _stepSize;
        private I3DCoordinate _position;
        private Quaternion _q_position;
        private Func<I3DCoordinate, double> _get_residual;
        private Quaternion _rot;
        private double _initial_residual;

        /// <summary>
        /// The residual associated with the best rotation guess
        /// </summary>
        public double RotResidual { get; set; }

        /// <summary>
        /// The quaternion for _position is built lazily once and reused for every residual
        /// evaluation.
        /// </summary>
        private Quaternion qPosition => _q_position ?? (_q_position = new Quaternion(_position.AsVector3d()));

        /// <summary>
        /// Creates a new instance of the RotationHillClimb1 class
        /// </summary>
        /// <param name="points">The points that are being compared in the HillClimb</param>
        /// <param name="starting_poition">The position that the points have been rotate through</param>
        /// <param name="get_residual">A delegate funbction used to compute the residual of the HillClimb</param>
        /// <param name="inital_step_size">The initial rotation step size used to mutate the rotation estimate</param>
        public RotationHillClimb1(I3DPointSet<I3DCoordinate> points, I3DCoordinate starting_poition, Func<I3DCoordinate, double> get_residual, double inital_step_size)
        {
            _points = points;
            _stepSize = inital_step_size;
            _position = starting_poition;
            _rot = Quaternion.RotationQuaternion(Vector3d.Zhat, 0.0);
            _get_residual = get_residual;
            // This is the residual of the unrotated position. DoHillClimb measures progress
            // relative to it.
            _initial_residual = _get_residual(_position);
            RotResidual = _initial_residual;
        }

        /// <summary>
        /// Attempts to maximise the HillClimb estimation by iterative perturbation until a conditions are met
        /// </summary>
        /// <param name="threshold">Controls the convergance of the HillClimb. If the improvements made between iterations is below the threshold then the loop will exit</param>
        /// <param name="max_iterations"></param>
        public void DoHillClimb(double threshold, int max_iterations = 100)
        {
            var done = false;
            var iteration = 0;
            var tar_resid = 0.0;
            while (!done)
            {
                if (iteration > max_iterations) { return; }

                var new_resid = Iterate();

                // The loop stops once the residual is within threshold of _initial_residual +
                // tar_resid. Because tar_resid is 0, that means no net change from the start. It
                // also stops after max_iterations + 1 passes.
                if (Math.Abs(new_resid - _initial_residual - tar_resid) <= threshold)
                {
                    done = true;
                }

                iteration++;
            }
        }

        public double Iterate()
        {
            var all_rots = mutateRotation(_rot);
            var new_map = new Dictionary<double, Quaternion>();
            foreach (var new_rot in all_rots)
            {
                var residual = computeResidual(new_rot);
                // RotResidual starts at the initial residual, so a rotation is kept only if its
                // residual is below the best found so far, starting from the initial residual.
                if (residual < RotResidual)
                {
                    _rot = new_rot;
                    RotResidual = residual;
                }

            }

            return RotResidual;
        }

        /// <summary>
        /// For a given rotation, generates all pertubations of that rotation about each axis, in both directions
        /// </summary>
        /// <param name="rot"></param>
        /// <returns></returns>
        private List<Quaternion> mutateRotation(Quaternion rot)
        {
            var to_return = new List<Quaternion>();
            var err = 0.00000001;
            // Each step divides _stepSize by the point's distance from the rotation axis, so
            // _stepSize acts as an arc length. A step of 0.1 at radius 10 gives 0.01 rad. A point
            // on the axis gives a zero divisor and an infinite angle.
            var yawStep = _stepSize / Math.Sqrt(_position.Y * _position.Y + _position.Z * _position.Z);
            var pitchStep = _stepSize / Math.Sqrt(_position.X * _position.X + _position.Z * _position.Z);
            var rollStep = _stepSize / Math.Sqrt(_position.X * _position.X + _position.Y * _position.Y);

            to_return.Add(combineRotationCheckNorm(rot, Quaternion.RotationQuaternion(Vector3d.Xhat, yawStep), err));
            to_return.Add(combineRotationCheckNorm(rot, Quaternion.RotationQuaternion(Vector3d.Xhat, -yawStep), err));
            to_return.Add(combineRotationCheckNorm(rot, Quaternion.RotationQuaternion(Vector3d.Yhat, pitchStep), err));
            to_return.Add(combineRotationCheckNorm(rot, Quaternion.RotationQuaternion(Vector3d.Yhat, -pitchStep), err));
            to_return.Add(combineRotationCheckNorm(rot, Quaternion.RotationQuaternion(Vector3d.Zhat, rollStep), err));
            to_return.Add(combineRotationCheckNorm(rot, Quaternion.RotationQuaternion(Vector3d.Zhat, -rollStep), err));

            return to_return;
        }

        private Quaternion combineRotationCheckNorm(Quaternion q, Quaternion dq, double eps)
        {
            // dq * q applies the perturbation after the existing rotation.
            var qla = dq * q;
            // The product is renormalised only when its norm drifts more than eps from 1. This
            // keeps the quaternion a unit rotation without normalising every time.
            if (Math.Abs(qla.Magnitude() - 1.0) > eps)
            {
                return qla.Versor();
            }
            else
            {
                return qla;
            }
        }

        private double computeResidual(Quaternion rot)
        {
            var new_pos = CoordinateFactory.Create3DCartesian(qPosition.ConjugateBy(rot));

            return _get_residual(new_pos);
        }

    }
}
