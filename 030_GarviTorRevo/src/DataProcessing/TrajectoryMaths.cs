using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Hardware.Mounts;
using GarviTor.Maths.DataProcessing;
using GarviTor.Maths.Quaternions;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Interpolants;
using GarviTor.Spatial.LeverArms;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// Places a point held at leverArms (scanner frame) from a trajectory pose.
	/// </summary>
	public delegate bool LeverArmsApplier(XYZRPHPoint pose, GeoXYZDataPoint leverArms, out GeoXYZDataPoint position, out string errorMessage);

	public static partial class TrajectoryMaths
	{
		/// <summary>
		/// The trajectory positions at the user event times, as control points named from the
		/// static user event characters (US1, US2, ...). Times outside the trajectory are dropped
		/// from the list.
		/// </summary>
		public static bool GetUserEventControlPointsOnTrajectory(CubicHermiteSpline<GeoXYZDataPoint> trajectorySpline, ref List<double> userEventTimestamps, out List<ControlPoint> controlPoints, out string errorMessage, Action<string> onProgressUpdate = null)
		{
			controlPoints = null;
			var start = trajectorySpline.InputRangeStart;
			var end = trajectorySpline.InputRangeEnd;
			var onTrajectory = userEventTimestamps.Where(t => t >= start && t <= end).ToList();
			if (onTrajectory.Count != userEventTimestamps.Count)
				onProgressUpdate?.Invoke($"{userEventTimestamps.Count - onTrajectory.Count} user events are outside the trajectory's time range and are ignored.");
			userEventTimestamps = onTrajectory;
			if (!trajectorySpline.InterpolateList(onTrajectory, out var positions, out errorMessage))
				return false;
			var nameCharacters = DiagnosticsUserEvent.UserEventTypeMetadataPairs[DiagnosticsUserEvent.UserEventType.Static].ControlPointNameIdentifyingCharacters;
			controlPoints = positions.Select((position, i) => new ControlPoint(nameCharacters + (i + 1), position)).ToList();
			return true;
		}

		/// <summary>
		/// A static period for each user event: from windowBefore seconds before the event to
		/// windowAfter seconds after it, cut to the trajectory's time range, kept when at least
		/// minimumDuration seconds long.
		/// </summary>
		public static bool FindStatics(string trajectoryFilePath, List<double> userEventTimestamps, double windowBefore, double windowAfter, double minimumDuration,
			out RevoTrajectoryPoint[] trajectoryPoints, out IList<StaticPeriod> staticPeriods, out string errorMessage)
		{
			staticPeriods = null;
			if (!RevoTrajectoryPoint.CreateFromFile(trajectoryFilePath, out trajectoryPoints, out errorMessage))
				return false;
			double start = trajectoryPoints.Min(x => x.TimeStamp);
			double end = trajectoryPoints.Max(x => x.TimeStamp);
			staticPeriods = userEventTimestamps
				.Select(t => new StaticPeriod(Math.Max(start, t - windowBefore), Math.Min(end, t + windowAfter)))
				.Where(p => p.EndTime - p.StartTime >= minimumDuration)
				.ToList();
			return true;
		}

		/// <summary>
		/// The lever arm of the mount, from the trajectory to the reference point (scanner frame):
		/// down the monopod for a monopod mount, the given offsets for a custom mount, none for the
		/// default and handheld mounts. The applier turns it by the pose's orientation.
		/// </summary>
		public static bool GetLeverArmsAndApplier(MountDetails mountDetails, out GeoXYZDataPoint leverArms, out LeverArmsApplier leverArmsApplier, out string errorMessage)
		{
			leverArmsApplier = null;
			switch (mountDetails?.MountType)
			{
				case MountType.Monopod:
					leverArms = new GeoXYZDataPoint(0, 0, -mountDetails.MonopodHeight);
					break;
				case MountType.Custom:
					leverArms = mountDetails.ScannerOffset ?? new GeoXYZDataPoint();
					break;
				case MountType.Default:
				case MountType.Handheld:
					leverArms = new GeoXYZDataPoint();
					break;
				default:
					leverArms = null;
					errorMessage = "The mount type is not defined.";
					return false;
			}
			leverArmsApplier = ApplyLeverArms;
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// For each time (ascending, moved by timeOffset onto the trajectory's clock), the trajectory
		/// sample closest in time, keyed by the time's index. Times outside the trajectory's time
		/// span get no match.
		/// </summary>
		public static bool GetMatchedRevoData(double[] times, double timeOffset, RevoTrajectoryRPHPoint[] trajectoryPoints, out Dictionary<int, RevoTrajectoryRPHPoint> matchedPoints, out string errorMessage)
		{
			matchedPoints = null;
			if (trajectoryPoints == null || trajectoryPoints.Length == 0)
			{
				errorMessage = "No trajectory points to match times to.";
				return false;
			}
			var trajectoryTimes = trajectoryPoints.Select(x => x.TimeStamp).ToArray();
			double start = trajectoryTimes[0], end = trajectoryTimes[trajectoryTimes.Length - 1];
			matchedPoints = new Dictionary<int, RevoTrajectoryRPHPoint>();
			int searchStart = 0, found = 0;
			for (int i = 0; i < times.Length; i++)
			{
				double time = times[i] + timeOffset;
				if (time < start || time > end)
					continue;
				if (!CollectionSearches.FindClosestPointInSortedArray(trajectoryTimes, time, ref found, ref searchStart))
				{
					errorMessage = $"Cannot place time {times[i]} on the trajectory.";
					return false;
				}
				matchedPoints[i] = trajectoryPoints[found];
			}
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// For each image time, the pose of the trajectory sample closest in time moved on by
		/// trajectoryIndexOffset samples, stamped with that image time (the pose file and the
		/// stitcher find their images by it), keyed by the time's index. Times outside the
		/// trajectory, or whose moved index falls outside it, get no match.
		/// </summary>
		public static bool GetMatchedRevoData(double[] times, RevoTrajectoryRPHPoint[] trajectoryPoints, int trajectoryIndexOffset,
			ref Dictionary<int, RevoTrajectoryRPHPoint> matchedPoints, ref string errorMessage)
		{
			if (!GetMatchedRevoData(times, 0, trajectoryPoints, out var closestPoints, out errorMessage))
				return false;
			var indexOfPoint = new Dictionary<RevoTrajectoryRPHPoint, int>();
			for (int i = 0; i < trajectoryPoints.Length; i++)
				indexOfPoint[trajectoryPoints[i]] = i;
			matchedPoints = new Dictionary<int, RevoTrajectoryRPHPoint>();
			foreach (var match in closestPoints)
			{
				int index = indexOfPoint[match.Value] + trajectoryIndexOffset;
				if (index < 0 || index >= trajectoryPoints.Length)
					continue;
				var point = trajectoryPoints[index];
				matchedPoints[match.Key] = new RevoTrajectoryRPHPoint
				{
					TimeStamp = times[match.Key], X = point.X, Y = point.Y, Z = point.Z,
					Roll = point.Roll, Pitch = point.Pitch, Heading = point.Heading,
					QW = point.QW, QX = point.QX, QY = point.QY, QZ = point.QZ
				};
			}
			return true;
		}

		/// <summary>
		/// The reference points of the static positions: each moved by the mount's lever arm
		/// turned by its orientation (see GetLeverArmsAndApplier); time and angles stay.
		/// </summary>
		public static bool ApplyScannerOffsets(MountDetails mountDetails, IList<StaticPoint> staticPoints, out IList<StaticPoint> offsetPoints, out string errorMessage)
		{
			return ApplyScannerOffsets(mountDetails, staticPoints.Select(x => (x.Time, new XYZRPHPoint(x.X, x.Y, x.Z, x.Roll, x.Pitch, x.Heading))), out offsetPoints, out errorMessage);
		}

		/// <summary>
		/// As above for user events on the trajectory (events without angles count as level and facing +X).
		/// </summary>
		public static bool ApplyScannerOffsets(MountDetails mountDetails, IList<DiagnosticsUserEvent> userEvents, out IList<StaticPoint> offsetPoints, out string errorMessage)
		{
			return ApplyScannerOffsets(mountDetails, userEvents.Select(x => (x.Time, new XYZRPHPoint(x.Position.X, x.Position.Y, x.Position.Z, x.Roll ?? 0, x.Pitch ?? 0, x.Heading ?? 0))), out offsetPoints, out errorMessage);
		}

		private static bool ApplyScannerOffsets(MountDetails mountDetails, IEnumerable<(double Time, XYZRPHPoint Pose)> poses, out IList<StaticPoint> offsetPoints, out string errorMessage)
		{
			offsetPoints = null;
			if (!GetLeverArmsAndApplier(mountDetails, out var leverArms, out var applier, out errorMessage))
				return false;
			var points = new List<StaticPoint>();
			foreach (var (time, pose) in poses)
			{
				if (!applier(pose, leverArms, out var position, out errorMessage))
					return false;
				points.Add(new StaticPoint(time, position, pose.Roll, pose.Pitch, pose.Heading));
			}
			offsetPoints = points;
			return true;
		}

		private static bool ApplyLeverArms(XYZRPHPoint pose, GeoXYZDataPoint leverArms, out GeoXYZDataPoint position, out string errorMessage)
		{
			QuaternionConversions.QuaternionFromRPH(pose.Roll, pose.Pitch, pose.Heading, out System.Numerics.Quaternion rotation);
			return QuaternionLeverArms.RotateAndApplyLeverArms(pose.XYZ, leverArms, rotation, out position, out errorMessage);
		}
	}
}
