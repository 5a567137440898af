using System;

namespace GarviTor.Spatial.Rasters
{
	/// <summary>
	/// The exponential inversion of hidden point removal: a point at distance d from the viewpoint
	/// moves along its ray to distance d^gamma (gamma below zero), so nearer points end up further
	/// out and the visible ones lie on the convex hull of the result and the viewpoint.
	/// </summary>
	public class ExponentialInversionKernel
	{
		private double m_Gamma = -1e-4;

		public void SetHiddenPointRemovalOperator(double gamma)
		{
			m_Gamma = gamma;
		}

		internal void Transform(double x, double y, double z, out double xOut, out double yOut, out double zOut)
		{
			double d = Math.Sqrt(x * x + y * y + z * z);
			double scale = d == 0 ? 0 : Math.Pow(d, m_Gamma) / d;
			xOut = x * scale;
			yOut = y * scale;
			zOut = z * scale;
		}
	}
}
