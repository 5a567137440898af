using GarviTor.General.Logging;
using GarviTor.Tools.CloudSmoother.Common;
using GarviTor.Tools.Filtering.RangeFilter;
using static GarviTor.Filtering.Tests.TestData;

namespace GarviTor.Filtering.Tests;

/// <summary>
/// What the filtering tool (159) and the cloud smoother tool (136) run once their licence check
/// has passed, on files the test writes.
/// </summary>
public class ToolProcessorTests : IDisposable
{
	private readonly TestData m_Data = new();

	public void Dispose() => m_Data.Dispose();

	[Fact]
	public void RangeFilter_KeepsPointsStrictlyInsideTheRangeFromTheNearestTrajectorySample()
	{
		var trajectory = m_Data.WriteTrajectory("traj.txt", (10, 0, 0, 0), (11, 100, 0, 0));
		var cloud = m_Data.WriteLas("scan.las", new[]
		{
			Point(0, 2, 0, 10.2),   // 2 m from the sample at 10: the minimum itself, dropped
			Point(0, 3, 0, 10.3),   // 3 m: kept
			Point(100, 4, 0, 10.8), // nearer the sample at 11, 4 m from it: kept
			Point(0, 6, 0, 10.4),   // 6 m: beyond the maximum
			Point(0, 3, 0, 9.0),    // before the trajectory starts
		});

		Assert.True(RangeFiltering.ApplyRangeFilter(trajectory, cloud, 2, 5, null, out var error), error);

		// With no output path the result is written beside the input as <name>_filtered.
		Assert.Equal(new[] { 10.3, 10.8 }, ReadLas(m_Data.Path("scan_filtered.las")).Select(p => p.GpsTime).OrderBy(t => t));

		Assert.False(RangeFiltering.ApplyRangeFilter(trajectory, cloud, 50, 60, m_Data.Path("none.las"), out error));
		Assert.Equal("No points within range.", error);
	}

	[Fact]
	public void CloudSmoother_PullsANoisySurfaceTowardsItsPlaneAndWritesTheSmoothedPoints()
	{
		// A 4 cm square sampled every 2 mm, with z alternating ±1 mm about the plane z = 1.
		var points = new List<GarviTor.Spatial.PointCloudPoint>();
		for (var i = 0; i < 20; i++)
			for (var j = 0; j < 20; j++)
				points.Add(Point(i * 0.002, j * 0.002, 1 + ((i + j) % 2 == 0 ? 0.001 : -0.001), points.Count));
		var input = m_Data.WriteLas("noisy.las", points);
		var output = m_Data.Path("smoothed.las");

		var smoother = new CloudSmootherProcessor(new CloudSmootherSettings { LaszFileInPath = input, LaszFileOutPath = output }, new Logger("test"));
		Assert.True(smoother.Run(out var error), error);

		var smoothed = ReadLas(output);
		Assert.NotEmpty(smoothed);
		Assert.True(smoothed.Count <= points.Count);
		var interior = smoothed.Where(p => p.X > 0.008 && p.X < 0.030 && p.Y > 0.008 && p.Y < 0.030).ToList();
		Assert.NotEmpty(interior);
		Assert.All(interior, p => Assert.InRange(p.Z, 1 - 0.0005, 1 + 0.0005));
	}
}
