/*
 * Fits three angles so that rotating each data point (a dictionary key) by the Tilt matrix lands
 * it on its paired fixed point, using Gauss–Newton least squares. FindRotation measures the
 * residual, then calls doIteration repeatedly. doIteration builds normal equations from each
 * point's Jacobian, computed by PartialDerivatives at the current angles, and solves them for an
 * angle step. It applies the step and returns the new residual. The loop stops once the relative
 * residual change drops below the threshold, or when the iterations run out. Tilt and Residuals
 * expose the resulting angles and fit.
 */
using MathsLib;
using PointsLib;
using PointsLib.Localisation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Maths.Fitting
{
    public class RotationMatrixByNonLinearLeastSquares
    {
        /// <summary>
        /// Keys are the points that get rotated; each value is the fixed point its key must be
        /// rotated onto.
        /// </summary>
        private IDictionary<I3DCoordinate, I3DCoordinate> _data_2_fixed_points;
        private Angle _phi;
        /// <summary>
        /// The _d fields keep the last solved step for each angle, before the epsilon cut-off in
        /// doIteration is applied.
        /// </summary>
        private double _dphi;
        private Angle _theta;
        private double _dtheta;
        private Angle _psi;
        private double _dpsi;
        /// <summary>
        /// Stays 0 until FindRotation runs, then holds the root residual from residualAtTilt at the
        /// latest angles.
        /// </summary>
        private double _residual;

        public RealMatrix Tilt
        {
            get
            {
                return RotationRealMatrix.CreateRotationMatrix(_theta, _phi, _psi);
            }
        }

        public double Residuals => _residual;

        // For convience, assume the scanner starts horizontal hencde the initial Phi and Theta = 0
        public RotationMatrixByNonLinearLeastSquares(IDictionary<I3DCoordinate, I3DCoordinate> data_2_fixed_points) : this(data_2_fixed_points, 0.0, 0.0, 0.0)
        {

        }

        /// <summary>
        /// At least three point pairs are required; fewer throws an ArgumentException before any
        /// state is set.
        /// </summary>
        public RotationMatrixByNonLinearLeastSquares(IDictionary<I3DCoordinate, I3DCoordinate> data_2_fixed_points, Angle guess_theta, Angle guess_phi, Angle guess_psi)
        {
            if (data_2_fixed_points == null) { throw new ArgumentNullException("fixed_points"); }
            if (data_2_fixed_points.Count() < 3) { throw new ArgumentException("fixed_points", locals.SYSTEM_UNDETERMINED_THREE_POINTS_NEEDED); }
            _data_2_fixed_points = data_2_fixed_points;
            _phi = guess_phi;
            _theta = guess_theta;
            _psi = guess_psi;

        }

        public void FindRotation(int max_iterations, double threshold)
        {
            _residual = residualAtTilt();

            // A zero residual is already an exact fit. Returning here also keeps the relative
            // change below from dividing by zero.
            if (_residual == 0) { return; }

            foreach (var _ in Enumerable.Range(0, max_iterations))
            {
                var new_square_residual = doIteration();
                // A residual going from 2.0 to 1.9 gives |−0.1 / 2.0| = 0.05, which stops the loop
                // when the threshold is 0.1.
                var change_r = Math.Abs((new_square_residual - _residual) / _residual);

                _residual = new_square_residual;

                if (change_r < threshold) { return; }
            }


        }

        private double doIteration(double epsilon = 1e-9)
        {
            // The normal equations are coeffs · Δ = kVec, where coeffs sums J·Jᵀ and kVec sums J·r
            // over all point pairs.
            var coeffs = RealMatrix.CreateZeros(3, 3);
            var kVec = VectorNd.CreateZeros(3);
            foreach (var group in _data_2_fixed_points.Keys)
            {
                // The Jacobian for each point is taken at the angles from the start of this
                // iteration. The angles are only updated after every point has been summed.
                var pds = new PartialDerivatives(group, _theta, _phi, _psi);
                var JofJw = pds.CreateJacboianTable();

                // Inside the lambda, kVec still refers to the running sum from earlier points,
                // because ToArray finishes before the new vector is assigned.
                kVec = new VectorNd(
                Enumerable.Range(0, 3).Select(i =>
                {
                    // r = fixed − rotated data point. It does not depend on i, so the same vector
                    // feeds all three rows.
                    var residual_vec = (CoordinateFactory.Create3DCartesian(_data_2_fixed_points[group].AsVector3d() - (group.RotateBy(Tilt).AsVector3d())));


                    // Row i of JofJw holds the derivatives of x, y and z with respect to angle i,
                    // so this is r dotted with that gradient.
                    var to_return = kVec[i] + (residual_vec.X * JofJw[i, 0]) + (residual_vec.Y * JofJw[i, 1]) + (residual_vec.Z * JofJw[i, 2]);

                    foreach (var j in Enumerable.Range(0, 3))
                    {
                        foreach (var k in Enumerable.Range(0, 3))
                        {
                            // For each i, this adds row i of J·Jᵀ, so after i = 0..2 the whole 3×3
                            // block for this point has been added.
                            coeffs[i, j] = coeffs[i, j] + (JofJw[i, k] * JofJw[j, k]);
                        }
                    }



                    return to_return;
                }).ToArray());

                kVec = new VectorNd(
                Enumerable.Range(0, 3).Select(i =>
                {
                    var residual_vec = (CoordinateFactory.Create3DCartesian(_data_2_fixed_points[group].AsVector3d() - (group.RotateBy(Tilt).AsVector3d())));


                    var to_return = kVec[i] + (residual_vec.X * JofJw[i, 0]) + (residual_vec.Y * JofJw[i, 1]) + (residual_vec.Z * JofJw[i, 2]);

                    foreach (var j in Enumerable.Range(0, 3))
                    {
                        foreach (var k in Enumerable.Range(0, 3))
                        {
                            coeffs[i, j] = coeffs[i, j] + (JofJw[i, k] * JofJw[j, k]);
                        }
                    }



                    return to_return;
                }).ToArray());
            }

            // The solved step comes back in the order theta, phi, psi, matching the Jacobian rows.
            var deltaThetaPhiPsi = new VectorNd(LinearAlgebra.linearSolve(coeffs, kVec));

            _dtheta = deltaThetaPhiPsi[0];
            _dphi = deltaThetaPhiPsi[1];
            _dpsi = deltaThetaPhiPsi[2];

            // Steps no larger than epsilon are dropped. For example, a dtheta of 5e-10 leaves
            // theta unchanged.
            _theta = _theta + (Math.Abs(_dtheta) > epsilon ? _dtheta : 0);
            _phi = _phi + (Math.Abs(_dphi) > epsilon ? _dphi : 0);
            _psi = _psi + (Math.Abs(_dpsi) > epsilon ? _dpsi : 0);

            // The value returned is the residual at the updated angles.
            return residualAtTilt();
        }

        /// <summary>
        /// The root of the summed squared distances between the rotated data points and the fixed
        /// points at the current angles.
        /// </summary>
        private double residualAtTilt() => Math.Sqrt(_data_2_fixed_points.Sum(data => (data.Key.RotateBy(Tilt).AsVector3d() - data.Value.AsVector3d()).SqMagnitude));

        /// <summary>
        /// Holds the derivatives of the rotated point's x, y and z with respect to each angle,
        /// evaluated at one point and one set of angles.
        /// </summary>
        private class PartialDerivatives
        {
            public double dfxBydTheta { get; private set; }
            public double dfxBydPhi { get; private set; }
            public double dfxBydPsi { get; private set; }
            public double dfyBydTheta { get; private set; }
            public double dfyBydPhi { get; private set; }
            public double dfyBydPsi { get; private set; }
            public double dfzBydTheta { get; private set; }
            public double dfzBydPhi { get; private set; }
            public double dfzBydPsi { get; private set; }


            public PartialDerivatives(I3DCoordinate pt, Angle theta, Angle phi, Angle psi)
            {
                var theta_sin = Math.Sin(theta);
                var theta_cos = Math.Cos(theta);
                var phi_sin = Math.Sin(phi);
                var phi_cos = Math.Cos(phi);
                var psi_sin = Math.Sin(psi);
                var psi_cos = Math.Cos(psi);



                dfxBydTheta = (pt.X * (-theta_sin * psi_cos)) +
                              (pt.Y * (phi_sin * theta_cos * psi_cos)) +
                              (pt.Z * (-phi_cos * theta_cos * psi_cos));

                dfxBydPhi = (pt.Y * (-phi_sin * psi_sin + phi_cos * theta_sin * psi_cos)) +
                            (pt.Z * (phi_cos * psi_sin + phi_sin * theta_sin * psi_cos));

                dfxBydPsi = (pt.X * (theta_cos * -psi_sin)) +
                            (pt.Y * ((phi_cos * psi_cos) - (phi_sin * theta_sin * psi_sin))) +
                            (pt.Z * ((phi_sin * psi_cos) + (phi_cos * theta_sin * psi_sin)));

                dfyBydTheta = (pt.X * (theta_sin * psi_sin)) +
                              (pt.Y * (-phi_sin * theta_cos * psi_sin)) +
                              (pt.Z * (phi_cos * theta_cos * psi_sin));

                dfyBydPhi = (pt.Y * ((-phi_sin * psi_cos) - (phi_cos * theta_sin * psi_sin))) +
                            (pt.Z * (phi_cos * psi_cos - phi_sin * theta_sin * psi_sin));

                dfyBydPsi = (pt.X * -theta_cos * psi_cos) +
                            (pt.Y * (phi_cos * -psi_sin - phi_sin * theta_sin * psi_cos)) +
                            (pt.Z * (-phi_sin * psi_sin + phi_cos * theta_sin * psi_cos));

                dfzBydTheta = (pt.X * theta_cos) +
                              (pt.Y * phi_sin * theta_sin) +
                              (pt.Z * -phi_cos * theta_sin);

                dfzBydPhi = (pt.Y * -phi_cos * theta_cos) +
                            (pt.Z * -phi_sin * theta_cos);

                // In this Jacobian the rotated z coordinate does not change with psi, so its row
                // entry is zero.
                dfzBydPsi = 0.0;

            }

            public double[,] CreateJacboianTable()
            {
                // Rows are the angles (theta, phi, psi) and columns are the coordinates (x, y, z).
                // This is the transpose of the usual layout, and doIteration indexes it that way.
                return new double[,]
                {
                    { dfxBydTheta, dfyBydTheta, dfzBydTheta },
                    { dfxBydPhi, dfyBydPhi, dfzBydPhi },
                    { dfxBydPsi, dfyBydPsi, dfzBydPsi }
                };
            }
        }
    }
}
