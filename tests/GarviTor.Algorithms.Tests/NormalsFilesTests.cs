/*
 * Writes a flat 10-spacing floor as a LAS file with a trajectory above it. It then computes
 * normals into a folder and reads every binary output file back, checking the layout and that each
 * point's normal points up toward the trajectory.
 */
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PCL;
using laszip.net;

namespace GarviTor.Algorithms.Tests;

public class NormalsFilesTests
{
	[Fact]
	public void NormalsFilesHoldEveryPointsNormalFacingTheTrajectory()
	{
		var folder = Directory.CreateTempSubdirectory("normals").FullName;
		var las = Path.Combine(folder, "floor.las");
		// tilt: false gives a flat floor; every point is written at z = 0 with its list position
		// as index.
		var (x, y, _) = TestClouds.Plane(10, 0.1, tilt: false);
		var points = x.Select((v, i) => new PointCloudPoint(v, y[i], 0, 0, 0, 0, i)).ToList();
		var header = new laszip_header { version_major = 1, version_minor = 2, point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 };
		Assert.True(LASZFileReadWrite.WriteLASZFile(las, points, header, out var error), error);
		var trajectory = Path.Combine(folder, "scan.gs-traj");
		// Two poses at the same spot 1.5 above the floor with an identity quaternion, so facing
		// the trajectory means +z.
		File.WriteAllLines(trajectory, new[] { "# time x y z q0 q1 q2 q3", "0 0.5 0.5 1.5 1 0 0 0", "200 0.5 0.5 1.5 1 0 0 0" });
		var normalsFolder = Path.Combine(folder, "normals");

		Assert.True(DllWrapper.ComputeLAZNormalsAndWriteToFiles(las, normalsFolder, trajectory, 1.0, 10, 16, out error), error);

		// Read as the LAS-to-PLY conversion does: each file gives its first index, then a normal
		// and the next index in turn.
		var normals = new Dictionary<int, (double, double, double)>();
		var files = Directory.GetFiles(normalsFolder);
		Assert.Equal(2, files.Length);
		foreach (var file in files)
		{
			using var reader = new BinaryReader(File.OpenRead(file));
			int index = reader.ReadInt32();
			while (true)
			{
				normals.Add(index, (reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
				// A file ends right after a normal; otherwise the next index follows.
				if (reader.BaseStream.Position == reader.BaseStream.Length)
					break;
				int next = reader.ReadInt32();
				Assert.True(next > index);
				index = next;
			}
		}
		// Dictionary.Add throws on a repeated index, so together with this check every point
		// appears exactly once across the two files.
		Assert.Equal(Enumerable.Range(0, points.Count), normals.Keys.OrderBy(k => k));
		Assert.All(normals.Values, n => Assert.Equal(1, n.Item3, 6));
	}
}
