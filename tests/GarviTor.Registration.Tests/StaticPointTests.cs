/*
 * Tests that find where a trajectory stood still and split a cloud at those stops. Trajectories
 * are built with Scans.Walk or by hand at 100 Hz. StaticPointFinderProcessor writes the stops as
 * named control points, TrajectoryMaths.FindStatics and FindUniqueStatics return the periods and
 * positions directly, and StaticCloudExtractor writes one LAS file per stop, or per user event
 * from a diagnostics file, plus the rest as the mobile cloud.
 */
using GarviTor.DataFiles.Files;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Tools.AdjustToControl.Common;
using laszip.net;
using StaticCloud.Common;
using Xunit;

namespace GarviTor.Registration.Tests
{
	public sealed class StaticPointTests : IDisposable
	{
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-statics-").FullName;

		public void Dispose() => Directory.Delete(m_Folder, true);

		/// <summary>
		/// Two stops 10 m apart, which gives a 5 + 20 + 10 + 20 + 5 = 60 s walk when each stop
		/// lasts 20 s.
		/// </summary>
		private static readonly GeoXYZDataPoint[] s_TwoStops = { new GeoXYZDataPoint(10, 0, 1), new GeoXYZDataPoint(10, 10, 1) };

		[Fact]
		public void StaticPointFinderWritesTheTwoStopsOfTheTrajectory()
		{
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "traj.txt"), Scans.Walk(s_TwoStops, 20));
			var outFolder = Path.Combine(m_Folder, "out");
			Directory.CreateDirectory(outFolder);

			// "site" is the prefix of the output name site_static.gs-ref read below.
			var processor = new StaticPointFinderProcessor(trajectory, outFolder, null, null, true, "site", null);
			Assert.True(processor.Process(out var error), error);

			var file = new ControlPointFile(Path.Combine(outFolder, "site_static.gs-ref"));
			Assert.True(file.Read(out error), error);
			var points = file.FileContents.ControlPoints;
			// Stops are named C1, C2 in the order they are walked.
			Assert.Equal(new[] { "C1", "C2" }, points.Select(x => x.Name));
			for (int i = 0; i < 2; i++)
			{
				Assert.Equal(s_TwoStops[i].X, points[i].Position.X, 3);
				Assert.Equal(s_TwoStops[i].Y, points[i].Position.Y, 3);
				Assert.Equal(s_TwoStops[i].Z, points[i].Position.Z, 3);
			}
		}

		[Fact]
		public void StopsAtTheEndsCountOnlyWhenAskedForAndShortStopsNever()
		{
			// Standing 8 s at the start, 3 s (too short) at (10, 0), 8 s at (10, 10), then 8 s at the end.
			var samples = new List<(double, GeoXYZDataPoint)>();
			// Each sample's time comes from the running count, so the hand-built samples stay 0.01
			// s apart across Stay and Move; Stay adds seconds×100 samples.
			void Stay(GeoXYZDataPoint p, double seconds) { for (int i = 0; i < seconds * 100; i++) samples.Add((Scans.StartTime + samples.Count * Scans.SampleInterval, p)); }
			// A move is 1000 samples (10 s) from a towards b, excluding b itself, and keeps a's Z.
			void Move(GeoXYZDataPoint a, GeoXYZDataPoint b) { for (int i = 0; i < 1000; i++) samples.Add((Scans.StartTime + samples.Count * Scans.SampleInterval, new GeoXYZDataPoint(a.X + (b.X - a.X) * i / 1000.0, a.Y + (b.Y - a.Y) * i / 1000.0, a.Z))); }
			var start = new GeoXYZDataPoint(0, 0, 0); var short_ = new GeoXYZDataPoint(10, 0, 0); var long_ = new GeoXYZDataPoint(10, 10, 0); var end = new GeoXYZDataPoint(20, 10, 0);
			// In total 8 + 10 + 3 + 10 + 8 + 10 + 8 = 57 s, which is 5700 samples.
			Stay(start, 8); Move(start, short_); Stay(short_, 3); Move(short_, long_); Stay(long_, 8); Move(long_, end); Stay(end, 8);
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "ends.txt"), samples);

			// With both flags false, the standing at the start and end is left out and the 3 s
			// stop is not reported, so only the 8 s stop at (10, 10) remains.
			Assert.True(TrajectoryMaths.FindStatics(trajectory, 200, 0.2, 6, false, false, out var points, out _, out var middle, out var error), error);
			var period = Assert.Single(middle);
			Assert.Equal(long_.Y, points[period.StartIndex].Y, 6);
			Assert.Equal(long_.Y, points[period.EndIndex].Y, 6);

			// With both flags true, the start and end periods are added, giving three periods; the
			// first begins at the first sample and the last ends at the last.
			Assert.True(TrajectoryMaths.FindStatics(trajectory, 200, 0.2, 6, true, true, out _, out _, out var all, out error), error);
			Assert.Equal(3, all.Count);
			Assert.Equal(Scans.StartTime, all[0].StartTime, 6);
			Assert.Equal(samples[^1].Item1, all[2].EndTime, 6);
		}

		[Fact]
		public void ARevisitedStopIsOneStaticUnlessDuplicatesAreKept()
		{
			// The third stop is 5 cm from the first, so it counts as a revisit when duplicates are
			// removed.
			var stops = new[] { new GeoXYZDataPoint(10, 0, 0), new GeoXYZDataPoint(10, 10, 0), new GeoXYZDataPoint(10.05, 0, 0) };
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "revisit.txt"), Scans.Walk(stops, 20));

			// Passing true merges the revisit into the first stop, giving 2; passing false keeps
			// all three, with the third at x = 10.05.
			Assert.True(TrajectoryMaths.FindUniqueStatics(trajectory, null, null, true, out _, out _, out var unique, out var error), error);
			Assert.Equal(2, unique.Count);
			Assert.True(TrajectoryMaths.FindUniqueStatics(trajectory, null, null, false, out _, out _, out var all, out error), error);
			Assert.Equal(3, all.Count);
			Assert.Equal(10.05, all[2].X, 3);
		}

		[Fact]
		public void StaticCloudExtractorWritesOneCloudPerStopAndTheMobileRest()
		{
			// The cloud has one point per ten samples, 2 m above the trajectory and carrying the
			// sample time, so the 60 s walk gives 600 points.
			var samples = Scans.Walk(s_TwoStops, 20);
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "traj.txt"), samples);
			// One point a tenth of a second, timed along the walk.
			var cloudPoints = samples.Where((_, i) => i % 10 == 0)
				.Select(s => new PointCloudPoint(s.Position.X, s.Position.Y, s.Position.Z + 2, 0, 0, 0, s.Time)).ToList();
			var cloud = Path.Combine(m_Folder, "cloud.las");
			Assert.True(LASZFileReadWrite.WriteLASZFile(cloud, cloudPoints,
				new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 }, out var error), error);

			var parameters = new ProcessingParameters
			{
				TrajectoryFileIn = trajectory,
				PointCloudFileIn = cloud,
				StaticPointCloudFileOutBase = Path.Combine(m_Folder, "static.las"),
				MobilePointCloudFileOut = Path.Combine(m_Folder, "mobile.las"),
			};
			Assert.True(new StaticCloudExtractor(parameters, null).ExtractClouds(out error), error);

			int total = 0;
			for (int i = 0; i < 2; i++)
			{
				var reader = new AllDataPointReader();
				Assert.True(LASZFileReadWrite.ReadLASZFile(Path.Combine(m_Folder, $"static_{i + 1}.las"), reader, out _, out error), error);
				// Each 20 s stop holds about 200 cloud points, and the range allows the extractor
				// to trim the edges of a stop.
				Assert.InRange(reader.Count, 150, 200);
				Assert.All(reader.Points.XValues, x => Assert.Equal(s_TwoStops[i].X, x, 3));
				Assert.All(reader.Points.YValues, y => Assert.Equal(s_TwoStops[i].Y, y, 3));
				total += reader.Count;
			}
			var mobile = new AllDataPointReader();
			Assert.True(LASZFileReadWrite.ReadLASZFile(Path.Combine(m_Folder, "mobile.las"), mobile, out _, out error), error);
			// Every cloud point must land in exactly one static file or in the mobile file.
			Assert.Equal(cloudPoints.Count, total + mobile.Count);
		}

		[Fact]
		public void UserEventWindowsKeepOnlyEventsWhereTheScannerStoodWhenRequired()
		{
			var samples = Scans.Walk(s_TwoStops, 20);
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "traj.txt"), samples);
			var cloudPoints = samples.Where((_, i) => i % 10 == 0)
				.Select(s => new PointCloudPoint(s.Position.X, s.Position.Y, s.Position.Z + 2, 0, 0, 0, s.Time)).ToList();
			var cloud = Path.Combine(m_Folder, "cloud.las");
			Assert.True(LASZFileReadWrite.WriteLASZFile(cloud, cloudPoints,
				new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 }, out var error), error);
			// One static user event while standing at the first stop (t + 10 s), one while walking (t + 30 s).
			var diagnostics = Path.Combine(m_Folder, "diagnostics.txt");
			// The first event at t + 10 falls in the first stop (5 to 25 s); the second at t + 30
			// falls on the walk between the stops (25 to 35 s).
			File.WriteAllLines(diagnostics, new[]
			{
				$"{{diag: ['1000.0', '1', 'scanner'], status: [{{kv: ['Start static scan', '{Scans.StartTime + 10}']}}]}}",
				$"{{diag: ['1000.5', '2', 'scanner'], status: [{{kv: ['Start static scan', '{Scans.StartTime + 30}']}}]}}",
			});

			foreach (var requireStationary in new[] { true, false })
			{
				// Each pass writes to its own folder, so the presence of static_2.las is tested on
				// that pass's output only.
				var outBase = Path.Combine(m_Folder, requireStationary ? "stationary" : "all", "static.las");
				Directory.CreateDirectory(Path.GetDirectoryName(outBase));
				var parameters = new ProcessingParameters
				{
					TrajectoryFileIn = trajectory,
					PointCloudFileIn = cloud,
					StaticPointCloudFileOutBase = outBase,
					DiagnosticsFileIn = diagnostics,
					RequireStationaryScanner = requireStationary,
				};
				Assert.True(new StaticCloudExtractor(parameters, null).ExtractClouds(out error), error);

				// 1 s before to 13 s after each event.
				var first = new AllDataPointReader();
				Assert.True(LASZFileReadWrite.ReadLASZFile(outBase.Replace("static.las", "static_1.las"), first, out _, out error), error);
				// The window around the event at t + 10 runs from t + 9 to t + 23.
				Assert.All(first.Points.GpsTime, t => Assert.InRange(t, Scans.StartTime + 9, Scans.StartTime + 23));
				// When a stationary scanner is required, the event recorded while walking produces
				// no second file; without that requirement it does.
				Assert.Equal(requireStationary, !File.Exists(outBase.Replace("static.las", "static_2.las")));
			}
		}
	}
}
