/*
 * Runs the file tools end to end on small files written into a per-test temporary folder: a
 * transform applied to a LAS cloud and a trajectory, a mount change on a reference-point file,
 * user-event extraction from a diagnostics log, and a transformed comma-separated control point
 * file. Each test builds its inputs, runs one processor, reads the output back with the matching
 * reader and checks coordinates worked out by hand from s_Turn or the trajectory.
 */
using System.Globalization;
using GarviTor.DataFiles.Files;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZ;
using GarviTor.Tools.TransformFileData.Common;
using GarviTor.Hardware.Mounts;
using GsRefMountChanger.Common;
using GarviTor.Tools.ExtractUserEvents.Common;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace GarviTor.Spatial.Tests
{
	public sealed class DataFileTests : IDisposable
	{
		/// <summary>
		/// xUnit creates one instance per test, so each test gets its own folder and Dispose
		/// removes everything the processors wrote there.
		/// </summary>
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-files-").FullName;

		public void Dispose() => Directory.Delete(m_Folder, true);

		// A quarter turn about Z and a shift.
		private static readonly Matrix<double> s_Turn = Matrix<double>.Build.DenseOfArray(new double[,]
		{
			{ 0, -1, 0, 10 },
			{ 1, 0, 0, 20 },
			{ 0, 0, 1, -5 },
			{ 0, 0, 0, 1 },
		});

		/// <summary>
		/// Writes eleven poses one second apart, in round-trip invariant format so the values read
		/// back exactly under any culture, and returns the full path.
		/// </summary>
		private string WriteTrajectory(string name)
		{
			// 100 to 110 s moving 1 m/s along x, turning 10 degrees of heading per second.
			var lines = new List<string> { "% time x y z q0 q1 q2 q3" };
			for (int i = 0; i <= 10; i++)
			{
				// Half the heading, because a unit quaternion about Z is (cos(θ/2), 0, 0,
				// sin(θ/2)); at i = 4 the heading is 40 degrees and half is 20 degrees in radians.
				double half = i * 10 * Math.PI / 360;
				lines.Add(string.Join(" ", new double[] { 100 + i, i, 2, 1, Math.Cos(half), 0, 0, Math.Sin(half) }.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
			}
			var path = Path.Combine(m_Folder, name);
			File.WriteAllLines(path, lines);
			return path;
		}

		[Fact]
		public void TransformToolMovesEachDataFileIntoTheOutputFolder()
		{
			var transformPath = Path.Combine(m_Folder, "shift.json");
			Assert.True(new TransformFile(transformPath, "site", s_Turn).Write(out var error), error);
			var trajectoryPath = WriteTrajectory("trajectory.txt");
			var cloudPath = Path.Combine(m_Folder, "cloud.las");
			Assert.True(LASZFileReadWrite.WriteLASZFile(cloudPath, new List<PointCloudPoint> { new PointCloudPoint(1, 2, 3, 0, 0, 0, 100) },
				new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 }, out error), error);
			var outFolder = Directory.CreateDirectory(Path.Combine(m_Folder, "out")).FullName;

			var processor = new TransformFileDataProcessor(transformPath, new List<string> { cloudPath, trajectoryPath }, outFolder, null);
			Assert.True(processor.Process(out error), error);

			var cloud = new LaszFile(Directory.GetFiles(outFolder, "*.las").Single());
			Assert.True(cloud.Read(out error), error);
			// s_Turn maps (x, y, z) to (−y + 10, x + 20, z − 5), so the point (1, 2, 3) lands at
			// (8, 21, −2).
			Assert.Equal(10 - 2, cloud.FileContents.PointCloudFilePoints[0].X, 6);
			Assert.Equal(20 + 1, cloud.FileContents.PointCloudFilePoints[0].Y, 6);
			Assert.Equal(-2, cloud.FileContents.PointCloudFilePoints[0].Z, 6);
			// The trajectory keeps its times and its heading turns with it.
			var trajectory = new RevoTrajFile(Directory.GetFiles(outFolder, "*.txt").Single());
			Assert.True(trajectory.Read(out error), error);
			// The pose at 104 s is (4, 2, 1), which moves to (8, 24, −4), and its 40 degree
			// heading gains the quarter turn to reach 130.
			var point = trajectory.FileContents.TrajectoryPoints[4];
			Assert.Equal(104, point.TimeStamp);
			Assert.Equal(10 - 2, point.X, 6);
			Assert.Equal(20 + 4, point.Y, 6);
			Assert.Equal(1 - 5, point.Z, 6);
			Assert.Equal(40 + 90, point.Heading0to360(), 3);
		}

		[Fact]
		public void MountChangeRebuildsStationaryPointsFromTheirTrajectoryPose()
		{
			var inPath = Path.Combine(m_Folder, "in.gs-ref");
			// The stationary point has pitch 90 and its reference point on the trajectory
			// position; the reflective target carries no trajectory pose.
			File.WriteAllText(inPath, @"{""metadata"":{""format"":""reference-points"",""version"":""1.0"",""name"":""site""},
				""mountDetails"":{""scannerType"":""Orbis"",""mountType"":""Default""},
				""referencePoints"":[
				  {""referencePointType"":""StationaryPeriod"",""name"":""S1"",
				   ""trajectoryPointData"":{""x"":1,""y"":2,""z"":3,""roll"":0,""pitch"":90,""heading"":0,""time"":100},
				   ""referencePointData"":{""x"":1,""y"":2,""z"":3}},
				  {""referencePointType"":""ReflectiveTarget"",""name"":""T1"",""referencePointData"":{""x"":7,""y"":8,""z"":9}}]}");
			var outPath = Path.Combine(m_Folder, "out.gs-ref");
			var monopod = new MountDetails { ScannerType = GarviTor.Types.ScannerType.Orbis, MountType = MountType.Monopod, MonopodHeight = 1.5 };

			Assert.True(new GsRefHandlerProcessor(inPath, monopod, outPath).Process(out var error), error);

			var file = new GsRefJsonFile(outPath);
			Assert.True(file.Read(out error), error);
			Assert.Equal(MountType.Monopod, file.FileContents.MountDetails.MountType);
			// Pitched by 90 degrees, the monopod reaches 1.5 m along the trajectory's -X.
			var stationary = file.FileContents.ReferencePoints[0].ReferencePointData;
			Assert.Equal(-0.5, stationary.X, 3);
			Assert.Equal(2, stationary.Y, 3);
			Assert.Equal(3, stationary.Z, 3);
			var target = file.FileContents.ReferencePoints[1].ReferencePointData;
			// The target keeps its X of 7, so a point without a trajectory pose is not moved by
			// the mount change.
			Assert.Equal(7, target.X);
		}

		[Fact]
		public void UserEventsAreExtractedToReferencePointFiles()
		{
			var trajectoryPath = WriteTrajectory("trajectory.txt");
			var diagnosticsPath = Path.Combine(m_Folder, "diagnostics.txt");
			// Three events: a static scan at 104.5 s, a reference point at 106 s, and a static
			// scan at 120 s, past the trajectory's 110 s end.
			File.WriteAllLines(diagnosticsPath, new[]
			{
				"{diag: ['99.0', '1', 'scanner'], status: [{kv: ['Start static scan', '104.5']}]}",
				"{diag: ['99.5', '2', 'scanner'], status: [{kv: ['Set reference point', '106.0']}]}",
				"{diag: ['100.0', '3', 'scanner'], status: [{kv: ['Start static scan', '120.0']}]}",
			});
			var outFolder = Directory.CreateDirectory(Path.Combine(m_Folder, "events")).FullName;
			var monopod = new MountDetails { ScannerType = GarviTor.Types.ScannerType.Orbis, MountType = MountType.Monopod, MonopodHeight = 1.2 };

			Assert.True(new ExtractUserEventsProcessor(diagnosticsPath, trajectoryPath, monopod, outFolder, "site", null).Process(out var error), error);

			var staticFile = new GsRefJsonFile(Path.Combine(outFolder, "site_user-static.gs-ref"));
			Assert.True(staticFile.Read(out error), error);
			// The event after the trajectory's end is dropped.
			var staticPoint = Assert.Single(staticFile.FileContents.ReferencePoints);
			// The trajectory has x = t − 100, so 104.5 s gives x = 4.5; a static event carries no
			// reference point data.
			Assert.Equal(4.5, staticPoint.TrajectoryPointData.X, 6);
			Assert.Null(staticPoint.ReferencePointData);

			// The reference point is placed 1.2 m below the trajectory at 106 s.
			var referenceFile = new GsRefJsonFile(Path.Combine(outFolder, "site_user-reference.gs-ref"));
			Assert.True(referenceFile.Read(out error), error);
			var referencePoint = Assert.Single(referenceFile.FileContents.ReferencePoints);
			Assert.Equal(106, referencePoint.TrajectoryPointData.Time);
			// At 106 s the trajectory is at x = 6, z = 1, so 1.2 m below gives z = −0.2.
			Assert.Equal(6, referencePoint.ReferencePointData.X, 6);
			Assert.Equal(1 - 1.2, referencePoint.ReferencePointData.Z, 6);
		}

		[Fact]
		public void ATransformedCommaControlPointFileReadsBack()
		{
			var inPath = Path.Combine(m_Folder, "points.gs-static");
			// A comma-separated header and one point, P1 at (1, 2, 3).
			File.WriteAllLines(inPath, new[] { "Name,x,y,z", "P1,1,2,3" });
			var outPath = Path.Combine(m_Folder, "moved.gs-static");

			Assert.True(new ControlPointFile(inPath).ReadTransformWrite(outPath, s_Turn, out var error), error);

			var moved = new ControlPointFile(outPath);
			Assert.True(moved.Read(out error), error);
			// Under s_Turn x becomes −2 + 10 = 8.
			Assert.Equal(10 - 2, moved.FileContents.ControlPoints[0].Position.X, 6);
		}
	}
}
