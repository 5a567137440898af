// Stands in for the normal helpers of the maker's native point-cloud library (a PCL wrapper DLL),
// which is not here: computed in C#.
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial.Interpolants;

namespace GarviTor.Spatial.PCL
{
	public static class NormalsUtilities
	{
		/// <summary>
		/// Normals with a vertical part above this are floors or ceilings and say nothing of the
		/// walls' directions.
		/// </summary>
		private const double s_MaximumWallNormalZ = 0.5;

		/// <summary>
		/// Turns each normal to face the trajectory position at its point's GPS time (times outside
		/// the trajectory take its nearest end).
		/// </summary>
		public static bool OrientateNormalsToTrajectory(double[] xValues, double[] yValues, double[] zValues, double[] gpsTime,
			double[] normalsX, double[] normalsY, double[] normalsZ, int pointCount, CubicHermiteSpline<GeoXYZDataPoint> trajectorySpline,
			ref double[] orientedNormalsX, ref double[] orientedNormalsY, ref double[] orientedNormalsZ, ref string errorMessage)
		{
			if (trajectorySpline == null || gpsTime == null || gpsTime.Length < pointCount || normalsX.Length < pointCount)
			{
				errorMessage = "A trajectory and a GPS time and normal for every point are needed to orientate the normals.";
				return false;
			}
			var times = gpsTime.Take(pointCount).Select(t => Math.Clamp(t, trajectorySpline.InputRangeStart, trajectorySpline.InputRangeEnd)).ToList();
			if (!trajectorySpline.InterpolateList(times, out var positions, out errorMessage))
				return false;

			var outX = new double[pointCount];
			var outY = new double[pointCount];
			var outZ = new double[pointCount];
			for (int i = 0; i < pointCount; i++)
			{
				double towards = (positions[i].X - xValues[i]) * normalsX[i] + (positions[i].Y - yValues[i]) * normalsY[i] + (positions[i].Z - zValues[i]) * normalsZ[i];
				double sign = towards < 0 ? -1 : 1;
				outX[i] = sign * normalsX[i];
				outY[i] = sign * normalsY[i];
				outZ[i] = sign * normalsZ[i];
			}
			orientedNormalsX = outX;
			orientedNormalsY = outY;
			orientedNormalsZ = outZ;
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// The yaw (radians, from -pi/4 to pi/4) of the walls the normals describe: the wall
		/// directions are taken as square to each other, so each horizontal normal's angle counts
		/// modulo 90 degrees, weighted by how horizontal it is.
		/// </summary>
		public static bool OrientationFromNormals(this List<GeoXYZDataPoint> normals, out double orientationAngleRadians, out string errorMessage)
		{
			orientationAngleRadians = 0;
			double sumCos = 0, sumSin = 0;
			int used = 0;
			foreach (var normal in normals ?? new List<GeoXYZDataPoint>())
			{
				if (normal == null || double.IsNaN(normal.X) || double.IsNaN(normal.Y) || double.IsNaN(normal.Z) || Math.Abs(normal.Z) > s_MaximumWallNormalZ)
					continue;
				double horizontal = Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y);
				if (horizontal == 0)
					continue;
				double angle = 4 * Math.Atan2(normal.Y, normal.X);
				sumCos += horizontal * Math.Cos(angle);
				sumSin += horizontal * Math.Sin(angle);
				used++;
			}
			if (used == 0 || (sumCos == 0 && sumSin == 0))
			{
				errorMessage = "No wall normals were found to orient the cloud by.";
				return false;
			}
			orientationAngleRadians = Math.Atan2(sumSin, sumCos) / 4;
			errorMessage = string.Empty;
			return true;
		}
	}
}
