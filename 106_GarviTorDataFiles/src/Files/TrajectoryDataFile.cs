/*
 * Base for trajectory files that adds cubic Hermite spline construction over time. The position
 * overloads read times and positions from FilePath through RevoTrajectoryPoint and may transform
 * the positions in place. They then hand both lists to the list-based overload, which turns a
 * constructor exception into a false return. The last overload builds a spline over full poses
 * read through RevoTrajectoryRPHPoint instead.
 */
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Interpolants;
using GarviTor.Spatial.PointClouds;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;

namespace GarviTor.DataFiles.Files
{
    public class TrajectoryDataFile : TransformableDataFile
	{
		public override string FileID => "trajectory";

		public TrajectoryDataFile(string filePath) : base(filePath) { }

		public bool CreateTrajectorySpline(out CubicHermiteSpline<GeoXYZDataPoint> trajectorySpline, out string errorMessage)
		{
			trajectorySpline = null;

			if (!RevoTrajectoryPoint.ReadTimesAndPositionsFromFile(FilePath, out List<double> times, out List<GeoXYZDataPoint> positions, out errorMessage))
			{
				return false;
			}

			return CreateTrajectorySpline(times, positions, out trajectorySpline, out errorMessage);
		}

		public bool CreateTrajectorySpline(Matrix<double> transformationMatrix, out CubicHermiteSpline<GeoXYZDataPoint> trajectorySpline, out string errorMessage)
		{
			trajectorySpline = null;

			if (!RevoTrajectoryPoint.ReadTimesAndPositionsFromFile(FilePath, out List<double> times, out List<GeoXYZDataPoint> positions, out errorMessage))
			{
				return false;
			}

			// Positions are transformed before the spline is built, so the spline and every point
			// it interpolates are in the transformed frame.
			PointCloudUtilities.TransformBy(ref positions, transformationMatrix);
			return CreateTrajectorySpline(times, positions, out trajectorySpline, out errorMessage);
		}

		public bool CreateTrajectorySpline(List<double> times, List<GeoXYZDataPoint> positions, out CubicHermiteSpline<GeoXYZDataPoint> trajectorySpline, out string errorMessage)
		{
			try
			{
				trajectorySpline = new CubicHermiteSpline<GeoXYZDataPoint>(times, positions);
			}
			catch (Exception e)
			{
				trajectorySpline = null;
				errorMessage = "Error while constructing cubic hermite spline: " + e.Message;
				return false;
			}

			// Success always returns an empty message here, whatever the read step left.
			errorMessage = string.Empty;
			return true;
		}

		public bool CreateTrajectorySpline(out CubicHermiteSpline<XYZRPHPoint> trajectorySpline, out string errorMessage)
		{
			trajectorySpline = null;

			if (!RevoTrajectoryRPHPoint.ReadTimeAndPoseFromFile(FilePath, out List<double> times, out List<XYZRPHPoint> poses, out errorMessage))
			{
				return false;
			}

			// Create the cubic hermite spline
			try
			{
				trajectorySpline = new CubicHermiteSpline<XYZRPHPoint>(times, poses);
			}
			catch (Exception e)
			{
				// trajectorySpline stays null on failure because it was set to null at the start;
				// on success errorMessage is whatever the read step set.
				errorMessage = "Error while constructing cubic hermite spline: " + e.Message;
				return false;
			}
			return true;
		}
	}
}
