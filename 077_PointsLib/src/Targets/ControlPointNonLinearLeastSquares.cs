/*
 * Fits a scale factor (lambda) and three rotation angles so that lambda times the rotation matrix
 * times each scanned point lands on its paired absolute point. This is done by Gauss-Newton
 * iteration. For each point, PartialDerivativeContainer computes the 4-by-3 Jacobian of the
 * transformed point with respect to lambda, theta, phi and psi. Match accumulates the normal
 * matrix and gradient over all points and solves for a parameter update. It then rebuilds the tilt
 * matrix from the new angles before the next pass.
 */
using MathsLib;

using System;
using System.Collections.Generic;
using System.Linq;

using PointsLib.DataStructures;

namespace PointsLib.Targets
{

	public class ControlPointNonLinearLeastSquares
	{
		private RealMatrix _tilt;
		private Dictionary<I3DCoordinate, I3DCoordinate> _control_points;
		private double _tollerance;

		double _lambda;
		Angle _theta;
		Angle _phi;
		Angle _psi;

        private PartialDerivativeContainer _jacobian;

        class PartialDerivativeContainer
		{
			public double dfxBydLambda { get; private set; }
			public double dfxBydTheta { get; private set; }
			public double dfxBydPhi { get; private set; }
			public double dfxBydPsi { get; private set; }


			public double dfyBydLambda { get; private set; }
			public double dfyBydTheta { get; private set; }
			public double dfyBydPhi { get; private set; }
			public double dfyBydPsi { get; private set; }


			public double dfzBydLambda { get; private set; }
			public double dfzBydTheta { get; private set; }
			public double dfzBydPhi { get; private set; }
			public double dfzBydPsi { get; private set; }

            internal PartialDerivativeContainer() { }

            /// <summary>
            /// Fills the twelve partial derivatives of the x, y and z components of lambda·R·pt at
            /// the given parameters. The z component does not depend on psi, so its psi derivative
            /// is zero.
            /// </summary>
            internal void partialDerivatives(I3DCoordinate pt, double lambda, Angle theta, Angle phi, Angle psi)
			{
				var st = Math.Sin(theta);
				var ct = Math.Cos(theta);

				var sp = Math.Sin(phi);
				var cp = Math.Cos(phi);

				var ss = Math.Sin(psi);
				var cs = Math.Cos(psi);



				dfxBydLambda = (pt.X * ct * cs) + (pt.Y * (cp * ss + sp * st * cs)) + (pt.Z * (sp * ss - cp * st * cs));
				dfxBydTheta = (pt.X * lambda * (-st * cs)) + (pt.Y * lambda * (sp * ct * cs)) + (pt.Z * lambda * (-cp * ct * cs));
				dfxBydPhi = (pt.Y * lambda * (-sp * ss + cp * st * cs)) + (pt.Z * lambda * (cp * ss + sp * st * cs));
				dfxBydPsi = (pt.X * lambda * (-ct * ss)) + (pt.Y * lambda * (cp * cs - sp * st * ss)) + (pt.Z * lambda * (sp * cs + cp * st * ss));

				dfyBydLambda = (pt.X * (-ct * ss)) + (pt.Y * (cp * cs - sp * st * ss)) + (pt.Z * (sp * cs + cp * st * ss));
				dfyBydTheta = (pt.X * lambda * (st * ss)) + (pt.Y * lambda * (-sp * ct * ss)) + (pt.Z * lambda * (cp * ct * ss));
				dfyBydPhi = (pt.Y * lambda * (-sp * cs - cp * st * ss)) + (pt.Z * lambda * (cp * cs - sp * st * ss));
				dfyBydPsi = (pt.X * lambda * (-ct * cs)) + (pt.Y * lambda * (-cp * ss - sp * st * cs)) + (pt.Z * lambda * (-sp * ss + cp * st * cs));

				dfzBydLambda = (pt.X * st) + (pt.Y * -sp * ct) + (pt.Z * cp * ct);
				dfzBydTheta = (pt.X * lambda * ct) + (pt.Y * lambda * sp * st) + (pt.Z * lambda * -cp * st);
				dfzBydPhi = (pt.Y * lambda * -cp * ct) + (pt.Z * lambda * -sp * ct);
				dfzBydPsi = 0.0d;
			}

			/// <summary>
			/// Rows follow the parameter order (lambda, theta, phi, psi); columns are the x, y and
			/// z components.
			/// </summary>
			public double[,] CreateJacboianTable()
			{
				return new double[4, 3]
				{
					{dfxBydLambda, dfyBydLambda, dfzBydLambda },
					{ dfxBydTheta, dfyBydTheta, dfzBydTheta},
					{ dfxBydPhi, dfyBydPhi, dfzBydPhi},
					{dfxBydPsi, dfyBydPsi, dfzBydPsi}

				};
			}
		}

		public RealMatrix Tilt
		{
			get
			{
				// Set by the constructor from the guessed angles and rebuilt after every Match
				// iteration.
				if (_tilt is null) { throw new InvalidOperationException(); }

				return _tilt;
			}
		}

        /// <summary>
        /// The fitted scale, initially the supplied guess.
        /// </summary>
        public double RCF { get { return _lambda; } }

        public double Residuals { get; private set; }

		public ControlPointNonLinearLeastSquares(List<I3DCoordinate> absoulte, List<I3DCoordinate> scanned, double guess_RCF, Angle guess_theta, Angle guess_phi, Angle guess_psi, double tollerance)
		{
			if (absoulte.Count != scanned.Count) { throw new ArgumentException(); }

			// Each scanned point is paired with the absolute point at its index. IndexOf returns
			// the first equal point, and ToDictionary throws on duplicate scanned points.
			_control_points = scanned.ToDictionary(cp => cp, cp => absoulte.ElementAt(scanned.IndexOf(cp)));
			_lambda = guess_RCF;
			_theta = guess_theta;
			_phi = guess_phi;
			_psi = guess_psi;
			_tollerance = tollerance;
			_tilt = RotationRealMatrix.CreateRotationMatrix(_theta, _phi, _psi);
            _jacobian = new PartialDerivativeContainer();

        }

		public bool Match(int max_iterations)
		{

			// Starting at twice the tolerance makes the loop run at least once when max_iterations
			// is positive.
			var current_residual = _tollerance*2;

			var c = 0;

			while(current_residual > _tollerance && c<max_iterations)
            {
				c++;
				current_residual = 0;

				var H = RealMatrix.CreateZeros(4, 4);
				var dJ = VectorNd.CreateZeros(4);

				foreach(var pt in _control_points.Keys)
				{
                    _jacobian.partialDerivatives(pt, _lambda, _theta, _phi, _psi);


                    var Jofjw = _jacobian.CreateJacboianTable();
					
					dJ = new VectorNd(
							Enumerable.Range(0, 4).Select(j =>
							{
								// Residual of this point: absolute minus lambda·tilt·scanned. It
								// is recomputed for each of the four parameter rows.
								var r = _control_points[pt].AddVector(-_lambda * _tilt * pt.AsVector3d());
								// current_residual accumulates the squared residual of every
								// point, once per point, and that total drives the
								// stopping test.
								if (j == 0) current_residual += r.AsVector3d().SqMagnitude;
								// Adds this point's contribution to the gradient for parameter j,
								// carrying over the running sum from earlier points.
								var rJ = dJ[j] + r.X * Jofjw[j, 0] + r.Y * Jofjw[j, 1] + r.Z * Jofjw[j, 2]; 

								foreach (var i in Enumerable.Range(0, 4))
								{
									foreach (var k in Enumerable.Range(0, 3))
									{
										// Accumulates J·Jᵀ over all points, giving the 4-by-4
										// Gauss-Newton normal matrix.
										H[j, i] += (Jofjw[j, k]) * (Jofjw[i, k]);
									}
								}
								return rJ;
							}).ToArray()
							);

				}

				Residuals = current_residual;
				
				// Solves H·d = dJ; d is added to lambda, theta, phi and psi in that order.
				var d = new VectorNd(LinearAlgebra.linearSolve(H, dJ));

                _lambda += d[0];
                _theta = (Angle)(_theta + d[1]);
                _phi = (Angle)(_phi + d[2]);
                _psi = (Angle)(_psi + d[3]);

                _tilt = RotationRealMatrix.CreateRotationMatrix(_theta, _phi, _psi);
			}
			// Returns false whenever the iteration count reaches max_iterations, and true
			// otherwise.
			if (c == max_iterations) return false;

			return true;
			
		}
	}
}
