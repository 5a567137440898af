/*
 * Tests the rigid cloud aligner on a synthetic room corner written as LAS files, driven by a JSON
 * alignment file that lists the clouds, marks the first as locked and gives output paths for the
 * rest. The first test moves a copy of the room by a small known rotation and shift and checks
 * that alignment brings sampled points back within 1 cm of the reference. The others check that a
 * createdTime in milliseconds is read in full, and that a cloud overlapping no other makes
 * AlignClouds fail, naming its one-based position.
 */
using System.Globalization;
using GarviTor.Spatial;
using GarviTor.Spatial.ICP;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Tools.RigidCloudAligner.Common;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace GarviTor.Registration.Tests
{
	public sealed class RigidCloudAlignerTests : IDisposable
	{
		private readonly string m_Folder = Directory.CreateTempSubdirectory("garvitor-aligner-").FullName;

		public void Dispose() => Directory.Delete(m_Folder, true);

		/// <summary>
		/// The corner of a room: a floor and two walls meeting it, 10 cm apart, with a box on the floor.
		/// </summary>
		private static List<GeoXYZDataPoint> Room()
		{
			var points = new List<GeoXYZDataPoint>();
			// Each step adds three points: floor z = 0 over 6 m by 4 m, the wall y = 0 up to 3 m
			// (b×0.75), and the wall x = 0 up to 3 m (a×0.5).
			for (double a = 0; a <= 6; a += 0.1)
				for (double b = 0; b <= 4; b += 0.1)
				{
					points.Add(new GeoXYZDataPoint(a, b, 0));
					points.Add(new GeoXYZDataPoint(a, 0, b * 0.75));
					points.Add(new GeoXYZDataPoint(0, b, a * 0.5));
				}
			// A 1 m box at x 3–4, y 2–3 adds a top at z = 1 and two sides, giving features that
			// break the symmetry of the corner.
			for (double a = 0; a <= 1; a += 0.1)
				for (double b = 0; b <= 1; b += 0.1)
				{
					points.Add(new GeoXYZDataPoint(3 + a, 2 + b, 1));
					points.Add(new GeoXYZDataPoint(3 + a, 2, b));
					points.Add(new GeoXYZDataPoint(3, 2 + a, b));
				}
			return points;
		}

		private string WriteCloud(string name, IEnumerable<GeoXYZDataPoint> points)
		{
			var path = Path.Combine(m_Folder, name);
			Assert.True(LASZFileReadWrite.WriteLASZFile(path, points.Select(p => new PointCloudPoint(p.X, p.Y, p.Z, 0, 0, 0, 0)).ToList(),
				new laszip_header { point_data_format = 1, x_scale_factor = 0.0001, y_scale_factor = 0.0001, z_scale_factor = 0.0001 }, out var error), error);
			return path;
		}

		[Fact]
		public void SecondScanIsMovedOntoTheLockedFirst()
		{
			// π/90 is a 2 degree turn about Z, combined with a shift of (0.15, −0.1, 0.05) m.
			double c = Math.Cos(Math.PI / 90), s = Math.Sin(Math.PI / 90);
			var offset = Matrix<double>.Build.DenseOfArray(new double[,] { { c, -s, 0, 0.15 }, { s, c, 0, -0.1 }, { 0, 0, 1, 0.05 }, { 0, 0, 0, 1 } });
			var room = Room();
			var reference = WriteCloud("reference.las", room);
			// The moved cloud keeps the order of room, so point i of the aligned output is
			// compared with room[i] below.
			var comparison = WriteCloud("comparison.las", room.Select(p => offset * p));
			var aligned = Path.Combine(m_Folder, "aligned.las");
			var json = Path.Combine(m_Folder, "clouds.json");
			// In this verbatim interpolated string, doubled braces give literal JSON braces and
			// doubled quotes give literal quotes.
			File.WriteAllText(json, $@"{{""metadata"":{{""format"":""rigid-cloud-aligner"",""version"":""1.0""}},
				""clouds"":[{{""cloudInPath"":{Quote(reference)},""locked"":true}},
				            {{""cloudInPath"":{Quote(comparison)},""cloudOutPath"":{Quote(aligned)}}}]}}");

			var processor = new RigidCloudAlignerProcessor(json, 1.0, 50, false, RigidCloudAlignerProcessor.DefaultOverlapFilterCount,
				ICPOptions.CreateDefaultGeneralisedICP(), -1, false, null);
			Assert.True(processor.AlignClouds(out var error), error);

			var reader = new AllDataPointReader();
			Assert.True(LASZFileReadWrite.ReadLASZFile(aligned, reader, out _, out error), error);
			Assert.Equal(room.Count, reader.Count);
			// This samples every 97th point, and it relies on the writer keeping the input order.
			for (int i = 0; i < room.Count; i += 97)
			{
				var moved = new GeoXYZDataPoint(reader.Points.XValues[i], reader.Points.YValues[i], reader.Points.ZValues[i]);
				Assert.True(moved.DistanceFrom(room[i]) < 0.01, $"Point {i} is at {moved}, not at {room[i]}.");
			}
		}

		[Fact]
		public void AlignmentFileWithAMillisecondCreatedTimeIsRead()
		{
			var json = Path.Combine(m_Folder, "clouds.json");
			File.WriteAllText(json, $@"{{""metadata"":{{""format"":""rigid-cloud-aligner"",""version"":""1.0"",""createdTime"":1680014279555}},
				""clouds"":[{{""cloudInPath"":{Quote(WriteCloud("reference.las", Room()))},""locked"":true}},
				            {{""cloudInPath"":{Quote(WriteCloud("comparison.las", Room()))},""cloudOutPath"":{Quote(Path.Combine(m_Folder, "aligned.las"))}}}]}}");

			var file = CoarseAlignmentFile.ReadFromJson(json, out var error);
			Assert.True(file != null, error);
			// The value is larger than a 32-bit int can hold, so matching all 13 digits shows it
			// is read as a 64-bit integer.
			Assert.Equal(1680014279555, file.Metadata.CreatedTime);
		}

		[Fact]
		public void LastCloudOverlappingNoOtherIsReported()
		{
			var room = Room();
			var json = Path.Combine(m_Folder, "clouds.json");
			File.WriteAllText(json, $@"{{""metadata"":{{""format"":""rigid-cloud-aligner"",""version"":""1.0""}},
				""clouds"":[{{""cloudInPath"":{Quote(WriteCloud("reference.las", room))},""locked"":true}},
				            {{""cloudInPath"":{Quote(WriteCloud("comparison.las", room))},""cloudOutPath"":{Quote(Path.Combine(m_Folder, "aligned.las"))}}},
				            {{""cloudInPath"":{Quote(WriteCloud("far.las", room.Select(p => new GeoXYZDataPoint(p.X + 100, p.Y, p.Z))))},""cloudOutPath"":{Quote(Path.Combine(m_Folder, "far-aligned.las"))}}}]}}");

			var processor = new RigidCloudAlignerProcessor(json, 1.0, 50, false, RigidCloudAlignerProcessor.DefaultOverlapFilterCount,
				ICPOptions.CreateDefaultGeneralisedICP(), -1, false, null);
			Assert.False(processor.AlignClouds(out var error));
			// The cloud number in the message is one-based, so the third entry is reported as
			// Cloud 3.
			Assert.Equal("Cloud 3 does not have sufficient overlap with any other clouds.", error);
		}

		/// <summary>
		/// Backslashes are doubled so that Windows paths stay valid JSON string contents.
		/// </summary>
		private static string Quote(string path) => "\"" + path.Replace("\\", "\\\\") + "\"";
	}
}
