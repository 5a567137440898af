/*
 * Runs the registration tools end to end and checks their results against the 4x4 matrix from
 * Scans.KnownTransform. The inputs are trajectories, control point files and point clouds written
 * to a temporary folder. The stops in s_Stops are the shared ground truth. Scans.Walk pauses a
 * trajectory at each stop so the tools can pick the stops out as control points, and the surveyed
 * or reference side is the same stops passed through the known transform. Each test then compares
 * a tool's output with that transform applied to the stops, or to points built from them.
 */
using GarviTor.DataFiles.Files;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Tools.ConstellationMatcher.Common;
using GarviTor.Tools.RefControlReg.Common;
using GarviTor.Tools.RefControlReg.Common.Registration;
using GarviTor.Hardware.Mounts;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using laszip.net;
using Xunit;
using RefControlPointFile = GarviTor.Tools.RefControlReg.Common.ControlPointFile;

namespace GarviTor.Registration.Tests
{
	public sealed class ControlPointRegistrationTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets a fresh, uniquely named
		/// folder. Dispose deletes it recursively, together with the out subfolders the tools
		/// create.
		/// </summary>
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-registration-").FullName;

		public void Dispose() => Directory.Delete(m_Folder, true);

		// Stops of a scan, far enough apart and unevenly spaced so that each one is told apart by
		// its distances to the others.
		private static readonly GeoXYZDataPoint[] s_Stops =
		{
			new GeoXYZDataPoint(0, 0, 1), new GeoXYZDataPoint(12, 1, 1.5), new GeoXYZDataPoint(14, 15, 0.5),
			new GeoXYZDataPoint(-3, 9, 2), new GeoXYZDataPoint(5, 22, 1),
		};

		/// <summary>
		/// Passes each stop through the tested mapping and through the known transform, and
		/// requires the two to agree to two decimals, about a centimetre. For the stop (12, 1,
		/// 1.5), with cos 30° ≈ 0.866 and sin 30° = 0.5, the expected point is x = 100 + 12·0.866 −
		/// 1·0.5 ≈ 109.892, y = 200 + 12·0.5 + 1·0.866 ≈ 206.866 and z = 1.5 + 5 = 6.5.
		/// </summary>
		private static void AssertTransformsStopsOntoSurvey(Func<GeoXYZDataPoint, GeoXYZDataPoint> transform)
		{
			var known = Scans.KnownTransform();
			foreach (var stop in s_Stops)
			{
				var expected = known * stop;
				var actual = transform(stop);
				Assert.Equal(expected.X, actual.X, 2);
				Assert.Equal(expected.Y, actual.Y, 2);
				Assert.Equal(expected.Z, actual.Z, 2);
			}
		}

		[Fact]
		public void ConstellationMatcherRecoversTheTransformFromDetectedToSurveyedPoints()
		{
			var known = Scans.KnownTransform();
			// The survey lists the points in another order and with one more point the scan missed.
			var surveyed = s_Stops.Select((p, i) => new ControlPoint($"GCP{i + 1}", known * p)).Reverse().ToList();
			// GCP9 lies hundreds of metres from the other points, so it has no counterpart among
			// the detected points. The recovered transform must still map every stop onto its
			// surveyed position.
			surveyed.Add(new ControlPoint("GCP9", 400, 100, 3));
			var groundTruth = Path.Combine(m_Folder, "survey.gs-control");
			Assert.True(new GarviTor.DataFiles.Files.ControlPointFile(groundTruth)
				{ FileContents = new ControlPointFileContents(ControlPointFileContents.DefaultColumnHeadings, surveyed) }.Write(out var error), error);
			var detectedContents = new GsRefFileContents("scan");
			// The detected points are named R1 to R5, while the survey uses GCP names in reverse
			// order. No name is shared, so the pairing has to come from the points' relative
			// positions.
			Assert.True(detectedContents.CreateFromTargets("scan", new GeoXYZDataPoint(), s_Stops.Select((_, i) => $"R{i + 1}").ToList(), s_Stops.ToList(), out error), error);
			var detected = Path.Combine(m_Folder, "detected.gs-ref");
			Assert.True(new GsRefJsonFile(detected) { FileContents = detectedContents }.Write(out error), error);
			var transformPath = Path.Combine(m_Folder, "out", "transform.json");

			// The out subfolder does not exist before this call, and all four output paths point
			// into it.
			var processor = new ConstellationMatcherProcessor(groundTruth, detected, 4, 0.1, null, transformPath, "scan",
				Path.Combine(m_Folder, "out", "a.gs-accuracy"), Path.Combine(m_Folder, "out", "b.gs-chart"), Path.Combine(m_Folder, "out", "report.txt"), null);
			Assert.True(processor.Process(out error), error);

			var transformFile = new TransformFile(transformPath);
			Assert.True(transformFile.Read(out error), error);
			// The matrix read back from the transform file is applied to each untransformed stop,
			// and the result must land on that stop's surveyed position.
			AssertTransformsStopsOntoSurvey(p => transformFile.FileContents.TransformationMatrix * p);
		}

		[Fact]
		public void ScanIsRegisteredToSurveyedControlPointsThroughItsStops()
		{
			var known = Scans.KnownTransform();
			// The trajectory dwells 20 s at each stop, with 10 s legs between stops, which gives
			// the registration stationary stretches to find. Its positions are the untransformed
			// stops.
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "traj.txt"), Scans.Walk(s_Stops, 20));
			var controlPoints = Path.Combine(m_Folder, "survey.csv");
			// The control point file holds the transformed stops in stop order.
			Assert.True(RefControlPointFile.WriteControlPointsToFile(controlPoints, s_Stops.Select(p => known * p).ToList(), out var error), error);
			var registeredTrajectory = Path.Combine(m_Folder, "out", "registered.txt");

			var registration = new ScanToCpsControlPointRegistration(null, controlPoints, trajectory, null, null, new MountDetails(), null, null, null, registeredTrajectory);
			Assert.True(registration.Register(out error), error);

			// All five stops must be paired with a surveyed point.
			Assert.Equal(s_Stops.Length, registration.MatchedReferenceStatics.Count);
			Assert.True(RevoTrajectoryPoint.CreateFromFile(registeredTrajectory, out var moved, out error), error);
			Assert.True(RevoTrajectoryPoint.CreateFromFile(trajectory, out var original, out error), error);
			AssertTransformsStopsOntoSurvey(stop =>
			{
				// Trajectory values are written in round-trip format, so the positions read back
				// equal the stops exactly. Each moving leg ends one sample short of its target, so
				// FindIndex returns the first sample of the stop's dwell. The registered
				// trajectory is then read at that same index.
				int index = Array.FindIndex(original, p => p.Position.DistanceFrom(stop) < 1e-9);
				return moved[index].Position;
			});
		}

		[Fact]
		public void ComparisonScanIsRegisteredToTheReferenceScanThroughTheirStops()
		{
			var known = Scans.KnownTransform();
			// The reference walks the transformed stops in order, while the comparison walks the
			// plain stops backwards. The two trajectories therefore reach their stops in opposite
			// order and at different times.
			var reference = Scans.WriteTrajectory(Path.Combine(m_Folder, "reference.txt"), Scans.Walk(s_Stops.Select(p => known * p).ToList(), 20));
			var comparison = Scans.WriteTrajectory(Path.Combine(m_Folder, "comparison.txt"), Scans.Walk(s_Stops.Reverse().ToList(), 20));
			// Places one cloud point a metre above each stop. The header's 0.001 scale factors
			// store the coordinates to the millimetre, and each registered point must lie within 1
			// cm of its image under the known transform.
			var cloudPoints = s_Stops.Select(p => new PointCloudPoint(p.X, p.Y, p.Z + 1, 0, 0, 0, 0)).ToList();
			var cloud = Path.Combine(m_Folder, "comparison.las");
			Assert.True(LASZFileReadWrite.WriteLASZFile(cloud, cloudPoints,
				new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 }, out var error), error);
			var registered = Path.Combine(m_Folder, "out", "registered.las");

			var registration = new ScanToScanControlPointRegistration(cloud, reference, comparison, registered, null, null, null, null,
				new MountDetails(), new MountDetails(), null, null, null);
			Assert.True(registration.Register(out error), error);

			var reader = new AllDataPointReader();
			Assert.True(LASZFileReadWrite.ReadLASZFile(registered, reader, out _, out error), error);
			// Points are matched by index, so this comparison needs the registered cloud to hold
			// the points in input order.
			for (int i = 0; i < cloudPoints.Count; i++)
			{
				var expected = known * new GeoXYZDataPoint(cloudPoints[i].X, cloudPoints[i].Y, cloudPoints[i].Z);
				Assert.True(expected.DistanceFrom(new GeoXYZDataPoint(reader.Points.XValues[i], reader.Points.YValues[i], reader.Points.ZValues[i])) < 0.01);
			}
			// The transformed comparison trajectory is written into the same out folder as the
			// registered cloud.
			Assert.True(File.Exists(Path.Combine(m_Folder, "out", "Transformed_Trajectory.txt")));
		}

		[Fact]
		public void MatchedPointsFarFromTheOriginAreWrittenInOneFrame()
		{
			// Shifting every stop by 5000 m in x and 3000 m in y moves all coordinates far from
			// the origin but keeps the spacing between stops.
			var far = s_Stops.Select(p => new GeoXYZDataPoint(p.X + 5000, p.Y + 3000, p.Z)).ToList();
			var known = Scans.KnownTransform();
			var reference = Scans.WriteTrajectory(Path.Combine(m_Folder, "reference.txt"), Scans.Walk(far.Select(p => known * p).ToList(), 20));
			var comparison = Scans.WriteTrajectory(Path.Combine(m_Folder, "comparison.txt"), Scans.Walk(far, 20));

			var registration = new ScanToScanControlPointRegistration(null, reference, comparison, Path.Combine(m_Folder, "registered.las"), null, null, null, null,
				new MountDetails(), new MountDetails(), null, null, null);
			Assert.True(registration.Register(out var error), error);

			// Exactly two .gs-ref files must appear at the top level of the temporary folder,
			// outside the out subfolder.
			var files = Directory.GetFiles(m_Folder, "*.gs-ref");
			Assert.Equal(2, files.Length);
			foreach (var path in files)
			{
				var file = new GsRefJsonFile(path);
				Assert.True(file.Read(out error), error);
				Assert.NotNull(file.FileContents.GlobalTransform);
				Assert.Equal(s_Stops.Length, file.FileContents.ReferencePoints.Count);
				// Each file must list all five stops, and for every listed point the trajectory
				// coordinates must equal the reference coordinates to six decimals.
				foreach (var point in file.FileContents.ReferencePoints)
				{
					Assert.Equal(point.TrajectoryPointData.X, point.ReferencePointData.X, 6);
					Assert.Equal(point.TrajectoryPointData.Y, point.ReferencePointData.Y, 6);
					Assert.Equal(point.TrajectoryPointData.Z, point.ReferencePointData.Z, 6);
				}
			}
		}

		[Fact]
		public void ControlPointExtractorWritesTheStopsOfTheScan()
		{
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "traj.txt"), Scans.Walk(s_Stops, 20));
			var output = Path.Combine(m_Folder, "out", "cps.csv");

			// The extracted control points come back in walking order, each within a millimetre of
			// the stop it was walked to.
			Assert.True(new ControlPointExtractor(trajectory, null, null, output, false, new MountDetails(), null).ExtractControlPoints(out var error), error);

			Assert.True(RefControlPointFile.ReadControlPointsFromFile(output, out var points, out error), error);
			Assert.Equal(s_Stops.Length, points.Count);
			for (int i = 0; i < s_Stops.Length; i++)
				Assert.True(points[i].DistanceFrom(s_Stops[i]) < 1e-3);
		}

		[Fact]
		public void ControlPointFileIsWrittenAndReadWithADecimalPointInAnyCulture()
		{
			var controlPoints = Path.Combine(m_Folder, "cps.csv");
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			// German formatting uses a comma as the decimal separator, so any culture-dependent
			// formatting or parsing in the file code would write or misread values such as 1,5000.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				Assert.True(RefControlPointFile.WriteControlPointsToFile(controlPoints, new[] { new GeoXYZDataPoint(1.5, -2.25, 3) }, out var error), error);
				// Values are written with four decimals and a decimal point, below an x,y,z header
				// line.
				Assert.Equal(new[] { "x,y,z", "1.5000,-2.2500,3.0000" }, File.ReadAllLines(controlPoints));

				// Input with fewer or more decimals than the written format must parse just as
				// well.
				File.WriteAllLines(controlPoints, new[] { "x,y,z", "12.5,0.25,1000.75" });
				Assert.True(RefControlPointFile.ReadControlPointsFromFile(controlPoints, out var points, out error), error);
				Assert.Equal(new[] { 12.5, 0.25, 1000.75 }, new[] { points[0].X, points[0].Y, points[0].Z });
			}
			finally
			{
				// Restoring the culture in finally keeps the German setting from reaching later
				// code on this thread, even when an assertion fails.
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void TooFewStopsOrControlPointsAreRefused()
		{
			// This walk has only two stops.
			var trajectory = Scans.WriteTrajectory(Path.Combine(m_Folder, "traj.txt"), Scans.Walk(s_Stops.Take(2).ToList(), 20));
			var output = Path.Combine(m_Folder, "out", "cps.csv");
			// Extraction fails with the "Too few control points" message and leaves no output file
			// behind.
			Assert.False(new ControlPointExtractor(trajectory, null, null, output, false, new MountDetails(), null).ExtractControlPoints(out var error));
			Assert.Contains("Too few control points", error);
			Assert.False(File.Exists(output));

			var controlPoints = Path.Combine(m_Folder, "two.csv");
			// Writing a two-point file succeeds; the refusal happens only when the points are read
			// for registration.
			Assert.True(RefControlPointFile.WriteControlPointsToFile(controlPoints, s_Stops.Take(2).ToList(), out error), error);
			Assert.False(ControlPointRegistration.GetControlPointsFromControlPointsFile(controlPoints, out _, out error));
			Assert.Contains("Too few control points", error);
		}
	}
}
