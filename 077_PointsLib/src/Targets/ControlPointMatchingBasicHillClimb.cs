/*
 * Fits a rotation quaternion that maps the measured points, scaled by rcf, onto the true points by
 * minimising the summed squared distances between pairs at the same index. CalculateTilt starts
 * from a rotation that lines up the first pair, then hill-climbs. Each round tries six small
 * rotations of plus or minus the current step about the x, y and z axes, applied on top of the
 * current quaternion. It keeps the best one if it lowers the residual, and otherwise halves the
 * step. The search stops when the step can shrink no further, or after too many consecutive
 * improvements. The final quaternion is then turned into a tilt matrix.
 */
using System;

using System.Collections.Generic;
using System.Linq;

using PointsLib;

using PointsLib.DataStructures;
using MathsLib;

namespace PointsLib.Targets
{
    public class ControlPointMatchingBasicHillClimb
    {
        private List<I3DCoordinate> _true_positions;
        private List<I3DCoordinate> _measured_positions;

        private Quaternion _q;
        private double _q_residual;
        private int _number_of_targets;
        private bool _converged;
        private RealMatrix _tilt_matrix;
        private double _rcf;

        private Angle _step_size;
        private Angle _min_step;
        private double _convergece_tollerance;
        private double _epsillon;
        

        public Quaternion Qrot { get { return _q; } }
        public double Qrot_Resdual { get { return _q_residual; } }
        public bool Converged { get { return _converged; } }
        /// <summary>
        /// Built from the current quaternion on the first read and cached; CalculateTilt replaces
        /// the cache when it finishes, so a read before CalculateTilt reflects whatever _q holds
        /// then.
        /// </summary>
        public RealMatrix TiltMatrix { get { return _tilt_matrix ?? (_tilt_matrix = computeTiltMatrx()); } }

        /// <summary>
        /// Only rotationOnly = true is supported; the other branch throws. The lists are kept by
        /// reference, and the measured points are multiplied by rcf when residuals are computed.
        /// </summary>
        public ControlPointMatchingBasicHillClimb(List<I3DCoordinate> true_positions, List<I3DCoordinate> measured_positions, bool rotationOnly = true, double rcf = 1)
        {
            _rcf = rcf;

            if(rotationOnly)
            {
                _number_of_targets = true_positions.Count;

                if(_number_of_targets!=measured_positions.Count)
                {
                    throw new ArgumentException("Lists must be of the same length");
                }

                _true_positions = true_positions;
                _measured_positions = measured_positions;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public void CalculateTilt(Angle start_step, Angle min_step, double tollerance, double epsilion)
        {
            _step_size = start_step;
            _min_step = min_step;
            _convergece_tollerance = tollerance;
            _epsillon = epsilion;


            // The start guess rotates the first measured point onto the first true point. If the
            // two vectors are parallel the cross product is zero and the normalised axis is
            // undefined, so the search then starts from no rotation.
            var init_angle = (Angle)Math.Acos(_true_positions.ElementAt(0).AsVector3d().Dot(_measured_positions.ElementAt(0).AsVector3d()) / (_true_positions.ElementAt(0).R * _measured_positions.ElementAt(0).R));
            var init_cross = _true_positions.ElementAt(0).AsVector3d().Cross(_measured_positions.ElementAt(0).AsVector3d());
            _q = init_cross.SqMagnitude > 0
                ? Quaternion.RotationQuaternion(init_cross.Normalised, init_angle)
                : Quaternion.RotationQuaternion(1, 0, 0, (Angle)0.0);

            // The starting residual is the baseline that any candidate must beat to be accepted.
            _q_residual = totalResiduals(_q);

            var round = 0;

            do
            {
                var pts = mutatePoints(_q);

                var residuals_for_qs = new Dictionary<double, Quaternion>();

                // Residuals are dictionary keys, so of two candidates with exactly equal residuals
                // only one is kept.
                pts.ForEach(qt => residuals_for_qs[totalResiduals(qt)] = qt);

                var min_residual = residuals_for_qs.Keys.Min();

                var qmin = residuals_for_qs[min_residual];

                // A candidate is accepted only if its residual is strictly lower. round counts
                // accepted moves made since the last halving of the step.
                if (min_residual - _q_residual < 0)
                {
                    _q = qmin;
                    _q_residual = min_residual;
                    round++;
                }
                else if (_step_size > _min_step)
                {
                    _step_size = (Angle)(_step_size / 2);
                    round = 0;
                }
                else
                {
                    _converged = true;
                    _tilt_matrix = computeTiltMatrx();
                    return;
                }
            }
            while (round <= 1000);
            _converged = false;
            _tilt_matrix = computeTiltMatrx();
        }

        /// <summary>
        /// Returns exactly six candidates, one for each sign about each coordinate axis, all at the
        /// current step size.
        /// </summary>
        private List<Quaternion> mutatePoints(Quaternion q)
        {
            var ds = new List<Quaternion>();
            var eps = 1e-8; //quaternions created by axis-angle rotations don't create actual unit quaterions because of machine accuracy so we need to tolerate slight errors before renomalising

            ds.Add(combineRotationCheckNorm(q, Quaternion.RotationQuaternion(1, 0, 0, _step_size), eps));
            ds.Add(combineRotationCheckNorm(q, Quaternion.RotationQuaternion(1, 0, 0,-_step_size), eps));
            ds.Add(combineRotationCheckNorm(q, Quaternion.RotationQuaternion(0, 1, 0, _step_size), eps));
            ds.Add(combineRotationCheckNorm(q, Quaternion.RotationQuaternion(0, 1, 0,-_step_size), eps));
            ds.Add(combineRotationCheckNorm(q, Quaternion.RotationQuaternion(0, 0, 1, _step_size), eps));
            ds.Add(combineRotationCheckNorm(q, Quaternion.RotationQuaternion(0, 0, 1,-_step_size), eps));

            return ds;
        }

        private Quaternion combineRotationCheckNorm(Quaternion q, Quaternion dq, double eps)
        {
            // The step rotation multiplies q from the left. The product is renormalised only when
            // its norm drifts more than eps from 1.
            var r = dq * q;

            if (Math.Abs(r.Magnitude() - 1) > eps) return r.Versor();

            return r;
        }

        /// <summary>
        /// Each measured point is treated as a pure quaternion, rotated by conjugating with q,
        /// scaled by rcf and compared with its true point. The squared distances are summed, so a
        /// perfect fit gives zero.
        /// </summary>
        private double totalResiduals(Quaternion q)
        {
            var total = 0.0d;

            for(var i = 0; i < _number_of_targets; i++)
            {
                var q_measured = new Quaternion(_measured_positions.ElementAt(i).AsVector3d());

                total += ((_rcf*q_measured.ConjugateBy(q).ToVector3d()) - _true_positions.ElementAt(i).AsVector3d()).SqMagnitude;
            }
            return total;
        }

        private RealMatrix computeTiltMatrx()
        {
            return RotationRealMatrix.ArbitraryAxisRotationMatrix(_q);
        }


    }
}
