using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// Stationary periods that go with user events (the scanner operator flagging a static).
	/// </summary>
	public static partial class TrajectoryMaths
	{
		/// <summary>
		/// The stationary periods of the trajectory (see FindStatics) matched to the user events in time
		/// order: each event takes the first unused period that has not ended before it (the period the
		/// event lies in, or the next one). With requireStationaryScanner an event must lie within its
		/// period, widened by windowBefore and windowAfter seconds. Events with no period are dropped, so
		/// the kept events and the periods line up one to one.
		/// </summary>
		public static bool FindStaticAndEventPeriods(string trajectoryFilePath, uint velocitySmoothingCount, double velocityThreshold, uint minimumStaticDurationS,
			bool includeAtStart, bool includeAtEnd, List<double> userEventTimestamps, double windowBefore, double windowAfter, bool requireStationaryScanner,
			out RevoTrajectoryPoint[] trajectoryPoints, out double[] velocities, out IList<StaticPeriod> staticPeriods, out List<double> keptUserEventTimestamps,
			out string errorMessage)
		{
			staticPeriods = null;
			keptUserEventTimestamps = null;
			if (!FindStatics(trajectoryFilePath, velocitySmoothingCount, velocityThreshold, minimumStaticDurationS, includeAtStart, includeAtEnd,
					out trajectoryPoints, out velocities, out IList<StaticPeriod> periods, out errorMessage))
				return false;

			var matchedPeriods = new List<StaticPeriod>();
			var keptTimes = new List<double>();
			int next = 0;
			foreach (double time in userEventTimestamps.OrderBy(x => x))
			{
				while (next < periods.Count && periods[next].EndTime + windowAfter < time)
					next++;
				if (next == periods.Count)
					break;
				if (requireStationaryScanner && periods[next].StartTime - windowBefore > time)
					continue;
				matchedPeriods.Add(periods[next]);
				keptTimes.Add(time);
				next++;
			}
			staticPeriods = matchedPeriods;
			keptUserEventTimestamps = keptTimes;
			return true;
		}
	}
}
