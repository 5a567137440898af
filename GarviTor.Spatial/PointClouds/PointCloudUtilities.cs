using System;
using System.Collections.Generic;
using GarviTor.Spatial.DataStructures;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Units;

namespace GarviTor.Spatial.PointClouds
{
	public static class PointCloudUtilities
	{
		/// <summary>
		/// Replaces the points with new points moved by a rigid transformation matrix.
		/// </summary>
		public static void TransformBy(ref List<GeoXYZDataPoint> points, Matrix<double> transformationMatrix)
		{
			var m = transformationMatrix;
			var transformed = new List<GeoXYZDataPoint>(points.Count);
			foreach (var p in points)
			{
				transformed.Add(new GeoXYZDataPoint(
					m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
					m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
					m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]));
			}
			points = transformed;
		}

		/// <summary>
		/// Adds (dx, dy, dz) to the first count points.
		/// </summary>
		public static void InPlaceTranslateBy(double[] xValues, double[] yValues, double[] zValues, int count, double dx, double dy, double dz)
		{
			for (int i = 0; i < count; i++)
			{
				xValues[i] += dx;
				yValues[i] += dy;
				zValues[i] += dz;
			}
		}

		/// <summary>
		/// Adds (dx, dy, dz) to the first count points listed in indices.
		/// </summary>
		public static void InPlaceTranslateBy(double[] xValues, double[] yValues, double[] zValues, int[] indices, int count, double dx, double dy, double dz)
		{
			for (int i = 0; i < count; i++)
			{
				xValues[indices[i]] += dx;
				yValues[indices[i]] += dy;
				zValues[indices[i]] += dz;
			}
		}

		/// <summary>
		/// Puts the first count points into the pose's frame: the pose's position becomes the
		/// origin and its orientation the axes.
		/// </summary>
		public static void InPlaceSetAsOrigin(PoseData pose, double[] xValues, double[] yValues, double[] zValues, int count)
		{
			var toPose = Transformations.Transformations.CreateInvertedTransformationMatrix(pose);
			for (int i = 0; i < count; i++)
				PointUtilities.TransformBy(toPose, ref xValues[i], ref yValues[i], ref zValues[i]);
		}

		/// <summary>
		/// As above for the first count points listed in indices.
		/// </summary>
		public static void InPlaceSetAsOrigin(PoseData pose, double[] xValues, double[] yValues, double[] zValues, int[] indices, int count)
		{
			var toPose = Transformations.Transformations.CreateInvertedTransformationMatrix(pose);
			for (int i = 0; i < count; i++)
				PointUtilities.TransformBy(toPose, ref xValues[indices[i]], ref yValues[indices[i]], ref zValues[indices[i]]);
		}

		/// <summary>
		/// New arrays holding the points at the given indices, in that order.
		/// </summary>
		public static void OrderedCloudToSubCloud(double[] xValues, double[] yValues, double[] zValues, IList<int> indices, out double[] subX, out double[] subY, out double[] subZ)
		{
			subX = new double[indices.Count];
			subY = new double[indices.Count];
			subZ = new double[indices.Count];
			for (int i = 0; i < indices.Count; i++)
			{
				subX[i] = xValues[indices[i]];
				subY[i] = yValues[indices[i]];
				subZ[i] = zValues[indices[i]];
			}
		}

		/// <summary>
		/// Azimuth (anticlockwise from +X), altitude (up from the XY plane) and range of the first
		/// count points listed in indices, after adding translationFromOrigin when given.
		/// </summary>
		public static void ComputeSphericalCoordinatesFromCartesianCoordinates(double[] xValues, double[] yValues, double[] zValues, int[] indices, int count,
			out Angle[] azimuthValues, out Angle[] altitudeValues, out double[] radiiValues, Vector<double> translationFromOrigin = null)
		{
			azimuthValues = new Angle[count];
			altitudeValues = new Angle[count];
			radiiValues = new double[count];
			for (int i = 0; i < count; i++)
			{
				double x = xValues[indices[i]], y = yValues[indices[i]], z = zValues[indices[i]];
				if (translationFromOrigin != null)
				{
					x += translationFromOrigin[0];
					y += translationFromOrigin[1];
					z += translationFromOrigin[2];
				}
				double range = Math.Sqrt(x * x + y * y + z * z);
				Transformations.SphericalCoordinates.CartesianToSphericalCoordinate(x, y, z, range, out azimuthValues[i], out altitudeValues[i], Rasters.AzimuthType.STANDARD);
				radiiValues[i] = range;
			}
		}
	}
}
