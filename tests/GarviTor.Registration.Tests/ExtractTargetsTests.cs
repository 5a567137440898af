/*
 * Tests target extraction on a synthetic wall: a flat grid of low-intensity points with bright
 * rings placed just in front of it, processed by ExtractTargetsProcessor and read back from
 * site_reflective.gs-ref. One test expects two targets at their ring centres, to three decimals.
 * The other sets the minimum point count above the points in one target and expects no output file
 * at all.
 */
using GarviTor.DataFiles.Files;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Tools.ExtractTargets.Common;
using laszip.net;
using Xunit;

namespace GarviTor.Registration.Tests
{
	public sealed class ExtractTargetsTests : IDisposable
	{
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-targets-").FullName;

		public void Dispose() => Directory.Delete(m_Folder, true);

		/// <summary>
		/// A dull wall (intensity 100) at y = 0 with bright round targets (intensity 1000) on it.
		/// </summary>
		private string WriteWallWithTargets(params (double X, double Z)[] targets)
		{
			var points = new List<PointCloudPoint>();
			// This is a 0.05 m grid over x 0 to 10 and z 0 to 3; the steps are summed in floating
			// point, so whether the last row and column are included is not certain.
			for (double x = 0; x <= 10; x += 0.05)
				for (double z = 0; z <= 3; z += 0.05)
					points.Add(new PointCloudPoint(x, 0, z, 100, 0, 0, 0));
			// Each target adds 1 + 2×18 = 37 points at y = 0.01, one centimetre in front of the
			// wall.
			foreach (var (tx, tz) in targets)
			{
				// Two rings of 18 points and the centre: a target 10 cm across.
				points.Add(new PointCloudPoint(tx, 0.01, tz, 1000, 0, 0, 0));
				for (int i = 0; i < 18; i++)
				{
					// i·π/9 gives 20 degree steps, so 18 steps go once round the circle.
					double a = i * Math.PI / 9;
					points.Add(new PointCloudPoint(tx + 0.025 * Math.Cos(a), 0.01, tz + 0.025 * Math.Sin(a), 1000, 0, 0, 0));
					points.Add(new PointCloudPoint(tx + 0.05 * Math.Cos(a), 0.01, tz + 0.05 * Math.Sin(a), 1000, 0, 0, 0));
				}
			}
			var path = Path.Combine(m_Folder, "wall.las");
			Assert.True(LASZFileReadWrite.WriteLASZFile(path, points,
				new laszip_header { point_data_format = 1, x_scale_factor = 0.0001, y_scale_factor = 0.0001, z_scale_factor = 0.0001 }, out var error), error);
			return path;
		}

		[Fact]
		public void BrightTargetsOnAWallAreWrittenAtTheirCentres()
		{
			var cloud = WriteWallWithTargets((2, 1), (7, 2));
			var outFolder = Path.Combine(m_Folder, "out");

			// The tool's defaults: threshold 0.5, 20 points, epsilon 0.1, 2 neighbours, no shape limits.
			var processor = new ExtractTargetsProcessor(cloud, 0, outFolder, 0.5, 20, 0.1, 2, 0, 0, double.MaxValue, "site", false, new Logger("test"));
			Assert.True(processor.DoProcessing(out var error), error);

			var file = new GsRefJsonFile(Path.Combine(outFolder, "site_reflective.gs-ref"));
			Assert.True(file.Read(out error), error);
			var targets = file.FileContents.ReferencePoints.Select(x => x.ReferencePointData).OrderBy(x => x.X).ToList();
			Assert.Equal(2, targets.Count);
			// The rings are symmetric about the centre point, so a cluster centre lands on (tx,
			// tz) and is compared to three decimals.
			Assert.Equal(2, targets[0].X, 3);
			Assert.Equal(1, targets[0].Z, 3);
			Assert.Equal(7, targets[1].X, 3);
			Assert.Equal(2, targets[1].Z, 3);
		}

		[Fact]
		public void ClustersWithTooFewPointsAreNoTargets()
		{
			var cloud = WriteWallWithTargets((2, 1));
			var outFolder = Path.Combine(m_Folder, "out");

			// A minimum of 40 points is more than the 37 in the target, so the cluster is
			// rejected; the run still succeeds, and no gs-ref file is written.
			var processor = new ExtractTargetsProcessor(cloud, 0, outFolder, 0.5, 40, 0.1, 2, 0, 0, double.MaxValue, "site", false, new Logger("test"));
			Assert.True(processor.DoProcessing(out var error), error);

			Assert.False(File.Exists(Path.Combine(outFolder, "site_reflective.gs-ref")));
		}
	}
}
