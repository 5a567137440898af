using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZFiles;

namespace GarviTor.Revo.DataProcessing
{
	/// <summary>
	/// Normals of a decimated cloud turned towards the scanner's path.
	/// </summary>
	public static partial class TrajectoryMaths
	{
		/// <summary>
		/// Turns each normal, in place, to face the trajectory. The normals belong to every
		/// decimationRate-th point of the cloud (points 0, N, 2N ...), or to every point when the
		/// cloud was not decimated (rate 1, or no more points than the rate).
		/// </summary>
		public static bool AlignNormalsToTrajectory(this RevoTrajectoryPoint[] trajectoryPoints, LasPointReaderArrayAndTime cloudPoints, int decimationRate, List<GeoXYZDataPoint> normals, out string errorMessage)
		{
			int step = decimationRate > 1 && cloudPoints.Count > decimationRate ? decimationRate : 1;
			var decimatedPoints = Enumerable.Range(0, normals.Count)
				.Select(j => j * step)
				.Where(i => i < cloudPoints.Count)
				.Select(i => new PointCloudPoint(cloudPoints.XValues[i], cloudPoints.YValues[i], cloudPoints.ZValues[i], 0, 0, 0, cloudPoints.GpsTime[i]))
				.ToList();

			return AlignNormalsToTrajectory(trajectoryPoints, decimatedPoints, normals, out errorMessage);
		}
	}
}
