using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using GarviTor.Hardware.Mounts;
using GarviTor.Maths.Quaternions;
using GarviTor.Spatial;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// Stationary periods of a trajectory, found from its speed.
	/// </summary>
	public static partial class TrajectoryMaths
	{
		/// <summary>
		/// The speed (m/s) below which the scanner counts as stationary.
		/// </summary>
		public const double DefaultVelocityThreshold = 0.2;

		/// <summary>
		/// The shortest stationary period (seconds) that counts as a static.
		/// </summary>
		public const uint DefaultStaticDuration = 6;

		/// <summary>
		/// Number of trajectory samples the speed is taken over.
		/// </summary>
		private const uint s_DefaultVelocitySmoothingCount = 200;

		/// <summary>
		/// Statics closer than this (metres) to an earlier one are duplicates.
		/// </summary>
		private const double s_DuplicateStaticDistance = 0.1;

		/// <summary>
		/// The periods in which the trajectory's speed, taken over velocitySmoothingCount samples
		/// around each sample, stays below velocityThreshold for at least minimumStaticDurationS
		/// seconds. A period that begins at the first sample or ends at the last one is kept only
		/// when includeAtStart / includeAtEnd is set. The samples come back in time order with the
		/// speed of each.
		/// </summary>
		public static bool FindStatics(string trajectoryFilePath, uint velocitySmoothingCount, double velocityThreshold, uint minimumStaticDurationS, bool includeAtStart, bool includeAtEnd,
			out RevoTrajectoryPoint[] trajectoryPoints, out double[] velocities, out IList<StaticPeriod> staticPeriods, out string errorMessage)
		{
			velocities = null;
			staticPeriods = null;
			if (!RevoTrajectoryPoint.CreateFromFile(trajectoryFilePath, out trajectoryPoints, out errorMessage))
				return false;
			trajectoryPoints = trajectoryPoints.OrderBy(x => x.TimeStamp).ToArray();
			if (trajectoryPoints.Length < 2)
			{
				errorMessage = $"Too few trajectory points in {trajectoryFilePath} to find stationary periods.";
				return false;
			}

			velocities = GetVelocities(trajectoryPoints, velocitySmoothingCount);
			var periods = new List<StaticPeriod>();
			int last = trajectoryPoints.Length - 1;
			int start = -1;
			for (int i = 0; i <= last + 1; i++)
			{
				bool stationary = i <= last && velocities[i] < velocityThreshold;
				if (stationary && start < 0)
				{
					start = i;
				}
				else if (!stationary && start >= 0)
				{
					int end = i - 1;
					bool keep = trajectoryPoints[end].TimeStamp - trajectoryPoints[start].TimeStamp >= minimumStaticDurationS
						&& (includeAtStart || start > 0)
						&& (includeAtEnd || end < last);
					if (keep)
						periods.Add(new StaticPeriod(trajectoryPoints[start].TimeStamp, trajectoryPoints[end].TimeStamp, start, end));
					start = -1;
				}
			}
			staticPeriods = periods;
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// One static point per stationary period (see FindStatics; periods at the very start or
		/// end of the trajectory are left out): the sample of lowest speed, with its orientation.
		/// With removeDuplicates, a static within 10 cm of an earlier one is dropped. A null
		/// threshold or duration takes the default.
		/// </summary>
		public static bool FindUniqueStatics(string trajectoryFilePath, double? velocityThreshold, uint? minimumStaticDurationS, bool removeDuplicates,
			out RevoTrajectoryPoint[] trajectoryPoints, out double[] velocities, out IList<StaticPoint> staticPoints, out string errorMessage)
		{
			staticPoints = null;
			if (!FindStatics(trajectoryFilePath, s_DefaultVelocitySmoothingCount, velocityThreshold ?? DefaultVelocityThreshold, minimumStaticDurationS ?? DefaultStaticDuration, false, false,
				out trajectoryPoints, out velocities, out var periods, out errorMessage))
				return false;

			var points = new List<StaticPoint>();
			foreach (var period in periods)
			{
				int slowest = period.StartIndex;
				for (int i = period.StartIndex; i <= period.EndIndex; i++)
				{
					if (velocities[i] < velocities[slowest])
						slowest = i;
				}
				var sample = trajectoryPoints[slowest];
				if (removeDuplicates && points.Any(x => x.XYZ.DistanceFrom(sample.Position) < s_DuplicateStaticDistance))
					continue;
				QuaternionConversions.RPHFromQuaternions(new Quaternion((float)sample.QX, (float)sample.QY, (float)sample.QZ, (float)sample.QW), out double roll, out double pitch, out double heading);
				points.Add(new StaticPoint(sample.X, sample.Y, sample.Z, roll, pitch, heading, sample.TimeStamp, velocities[slowest], period.StartIndex, period.EndIndex));
			}
			staticPoints = points;
			return true;
		}

		/// <summary>
		/// The offset of a Horizon or Orbis scanner from its trajectory: the mount's lever arm
		/// (see GetLeverArmsAndApplier), none when the mount is not defined.
		/// </summary>
		public static GeoXYZDataPoint GetHorizonOrbisOffset(MountDetails mountDetails)
		{
			return GetLeverArmsAndApplier(mountDetails, out var leverArms, out _, out _) ? leverArms : new GeoXYZDataPoint();
		}

		/// <summary>
		/// As ApplyScannerOffsets for static points, for trajectory samples.
		/// </summary>
		public static bool ApplyScannerOffsets(MountDetails mountDetails, IList<RevoTrajectoryRPHPoint> trajectoryPoints, out IList<StaticPoint> offsetPoints, out string errorMessage)
		{
			return ApplyScannerOffsets(mountDetails, trajectoryPoints.Select(x => (x.TimeStamp, new XYZRPHPoint(x.X, x.Y, x.Z, x.Roll, x.Pitch, x.Heading))), out offsetPoints, out errorMessage);
		}

		/// <summary>
		/// The speed at each sample: the distance travelled between the samples half the smoothing
		/// count before and after it (cut to the trajectory), over the time between them.
		/// </summary>
		private static double[] GetVelocities(RevoTrajectoryPoint[] trajectoryPoints, uint velocitySmoothingCount)
		{
			int halfWindow = Math.Max(1, (int)(velocitySmoothingCount / 2));
			int last = trajectoryPoints.Length - 1;
			var velocities = new double[trajectoryPoints.Length];
			for (int i = 0; i <= last; i++)
			{
				var before = trajectoryPoints[Math.Max(0, i - halfWindow)];
				var after = trajectoryPoints[Math.Min(last, i + halfWindow)];
				double duration = after.TimeStamp - before.TimeStamp;
				velocities[i] = duration > 0 ? after.Position.DistanceFrom(before.Position) / duration : 0;
			}
			return velocities;
		}
	}
}
