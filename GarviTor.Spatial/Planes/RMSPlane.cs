using System;
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;

namespace GarviTor.Spatial.Planes
{
	/// <summary>
	/// A plane fitted to a set of points and the RMS distance of those points from it.
	/// </summary>
	public class RMSPlane
	{
		public Plane CalculatedPlane { get; }

		public double RMS { get; }

		public RMSPlane(Plane calculatedPlane, double rms)
		{
			CalculatedPlane = calculatedPlane;
			RMS = rms;
		}

		/// <summary>
		/// Tries the plane through each given triple of points and keeps, among those with every
		/// point within distanceThreshold of them, the one of least RMS distance. False when no
		/// triple gives such a plane (or all are in a line).
		/// </summary>
		public static bool SpecificFastFitPlane(List<(int first, int second, int third)> pointIndexCombinations,
			double[] xValues, double[] yValues, double[] zValues, double distanceThreshold, out RMSPlane rmsPlane)
		{
			rmsPlane = null;
			if (pointIndexCombinations == null)
				return false;
			foreach (var (first, second, third) in pointIndexCombinations)
			{
				var a = new Point3D(xValues[first], yValues[first], zValues[first]);
				var normal = (new Point3D(xValues[second], yValues[second], zValues[second]) - a)
					.CrossProduct(new Point3D(xValues[third], yValues[third], zValues[third]) - a);
				if (normal.Length < 1e-12)
					continue;
				var unit = normal.Normalize();
				double sum = 0;
				bool within = true;
				for (int i = 0; i < xValues.Length && within; i++)
				{
					double distance = Math.Abs(unit.X * (xValues[i] - a.X) + unit.Y * (yValues[i] - a.Y) + unit.Z * (zValues[i] - a.Z));
					within = distance <= distanceThreshold;
					sum += distance * distance;
				}
				if (!within)
					continue;
				double rms = Math.Sqrt(sum / xValues.Length);
				if (rmsPlane == null || rms < rmsPlane.RMS)
					rmsPlane = new RMSPlane(new Plane(unit, a), rms);
			}
			return rmsPlane != null;
		}
	}
}
