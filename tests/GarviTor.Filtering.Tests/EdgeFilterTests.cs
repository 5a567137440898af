using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Tools.EdgeFilter.Common;
using static GarviTor.Filtering.Tests.TestData;

namespace GarviTor.Filtering.Tests;

/// <summary>
/// The edge filter stage: points on surfaces the scanner sees almost edge-on are dropped.
/// </summary>
public class EdgeFilterTests : IDisposable
{
	private readonly TestData m_Data = new();

	public void Dispose() => m_Data.Dispose();

	[Fact]
	public void DropsASurfaceSeenEdgeOnAndKeepsOneSeenFaceOn()
	{
		var points = new List<PointCloudPoint>();
		// A wall facing the scanner positions, 4 to 5 m away.
		for (var i = -10; i <= 10; i++)
			for (var j = -10; j <= 10; j++)
				points.Add(Point(5, i * 0.05, j * 0.05, points.Count));
		var wallCount = points.Count;
		// A strip in the plane y = 0.1, 3 to 4 m along x: under 2 degrees from the line of sight
		// of the first position.
		for (var i = 0; i <= 20; i++)
			for (var j = -3; j <= 3; j++)
				points.Add(Point(3 + i * 0.05, 0.1, j * 0.05, points.Count));
		var cloudFile = m_Data.WriteLas("scan.las", points);
		// Sampled every 5 s: positions x = 0 and x = 1 (x = 0.5 is within 1 m of the first).
		var trajectory = m_Data.WriteTrajectory("traj.txt", (0, 0, 0, 0), (10, 1, 0, 0));

		var edge = EdgeFilterProcessor.CreateEdgeFilter(new Dictionary<string, string>
		{
			{ "laszFilePath", cloudFile }, { "trajectoryFilePath", trajectory }, { "rasterWidth", "360" },
			{ "shouldWriteAllDiscardedPointsDebugCloud", "true" },
		}, new Logger("edge filter"));
		var (cloud, _) = Cloud(points);
		// The wall's first point carries an ignored class: it is excluded, so the active indices
		// are not the cloud indices.
		var classifier = new Classifier(cloud.Classifications, Enumerable.Range(1, points.Count - 1).ToArray(), points.Count - 1, new[] { 0 }, 1);

		var kept = RunStage(edge, ref cloud, classifier);

		Assert.Equal(Enumerable.Range(1, wallCount - 1), kept.Where(k => k < wallCount));
		var keptStrip = kept.Count(k => k >= wallCount);
		Assert.InRange(keptStrip, 0, (points.Count - wallCount) / 10);
		var discarded = ReadLas(m_Data.Path("scan_all-discarded-points.las"));
		Assert.Equal(points.Count - wallCount - keptStrip, discarded.Count);
		Assert.All(discarded, p => Assert.Equal(0.1, p.Y, 3));
	}

	[Fact]
	public void NeedsBothFilesAndNumericSettings()
	{
		var cloudFile = m_Data.WriteLas("one.las", new[] { Point(1, 0, 0, 0) });
		var trajectory = m_Data.WriteTrajectory("traj.txt", (0, 0, 0, 0), (10, 1, 0, 0));
		Dictionary<string, string> Parameters(params (string, string)[] extra) =>
			new[] { ("laszFilePath", cloudFile), ("trajectoryFilePath", trajectory) }.Concat(extra).ToDictionary(p => p.Item1, p => p.Item2);

		Assert.True(EdgeFilterProcessor.EdgeFilterParameterVerification(Parameters(("timeStep", "2"))));
		Assert.False(EdgeFilterProcessor.EdgeFilterParameterVerification(Parameters(("timeStep", "often"))));
		Assert.False(EdgeFilterProcessor.EdgeFilterParameterVerification(new Dictionary<string, string> { { "laszFilePath", cloudFile } }));
	}
}
