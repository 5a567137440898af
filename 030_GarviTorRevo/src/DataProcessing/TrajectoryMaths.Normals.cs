/*
 * Aligns normals with the scanner's path. It fits a cubic Hermite spline of trajectory positions
 * against time stamps, then passes the cloud's coordinates, GPS times and normals as separate
 * arrays to NormalsUtilities.OrientateNormalsToTrajectory. The oriented components it returns are
 * copied back into the given normal objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Spatial.Interpolants;
using GarviTor.Spatial.PCL;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// Normals of a scanned cloud turned towards the scanner's path.
	/// </summary>
	public static partial class TrajectoryMaths
	{
		/// <summary>
		/// Turns each normal, in place, to face the trajectory position at its point's GPS time.
		/// </summary>
		public static bool AlignNormalsToTrajectory(RevoTrajectoryPoint[] trajectoryPoints, List<PointCloudPoint> cloudPoints, List<GeoXYZDataPoint> normals, out string errorMessage)
		{
			// Normals are paired with cloud points by index, so the counts must match; fewer than
			// two trajectory samples also fails here.
			if (trajectoryPoints == null || trajectoryPoints.Length < 2 || cloudPoints == null || normals == null || normals.Count != cloudPoints.Count)
			{
				errorMessage = "A trajectory and a normal for every point are needed to align the normals.";
				return false;
			}
			CubicHermiteSpline<GeoXYZDataPoint> trajectorySpline;
			try
			{
				// Any exception while building the spline becomes a false result carrying its
				// message.
				trajectorySpline = new CubicHermiteSpline<GeoXYZDataPoint>(trajectoryPoints.Select(x => x.TimeStamp).ToList(),
					trajectoryPoints.Select(x => new GeoXYZDataPoint(x.X, x.Y, x.Z)).ToList());
			}
			catch (Exception e)
			{
				errorMessage = $"Cannot interpolate the trajectory ({e.Message}).";
				return false;
			}

			double[] orientedX = null, orientedY = null, orientedZ = null;
			errorMessage = string.Empty;
			// When the utility fails, the normals stay as they were and its error message is
			// returned.
			if (!NormalsUtilities.OrientateNormalsToTrajectory(cloudPoints.Select(x => x.X).ToArray(), cloudPoints.Select(x => x.Y).ToArray(),
					cloudPoints.Select(x => x.Z).ToArray(), cloudPoints.Select(x => x.GpsTime).ToArray(), normals.Select(x => x.X).ToArray(),
					normals.Select(x => x.Y).ToArray(), normals.Select(x => x.Z).ToArray(), cloudPoints.Count, trajectorySpline,
					ref orientedX, ref orientedY, ref orientedZ, ref errorMessage))
				return false;

			// The components are written into the existing objects, so any other references to
			// these normals see the new directions.
			for (int i = 0; i < normals.Count; i++)
			{
				normals[i].X = orientedX[i];
				normals[i].Y = orientedY[i];
				normals[i].Z = orientedZ[i];
			}
			return true;
		}
	}
}
