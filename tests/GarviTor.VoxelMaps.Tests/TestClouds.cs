using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using laszip.net;

namespace GarviTor.VoxelMaps.Tests;

/// <summary>
/// Small clouds and trajectories the tests write to a temporary folder.
/// </summary>
internal sealed class TestFolder : IDisposable
{
	public string Path { get; } = Directory.CreateTempSubdirectory("voxelmaps-tests-").FullName;

	public string File(string name) => System.IO.Path.Combine(Path, name);

	public void Dispose()
	{
		try { Directory.Delete(Path, true); } catch (IOException) { }
	}
}

internal static class TestClouds
{
	/// <summary>
	/// Points on a regular grid filling the box [x0, x1) x [y0, y1) x [z0, z1), a plane when one
	/// side is zero (one layer).
	/// </summary>
	public static List<PointCloudPoint> Block(double x0, double x1, double y0, double y1, double z0, double z1, double spacing)
	{
		var points = new List<PointCloudPoint>();
		for (double x = x0; x < x1 || x == x0; x += spacing)
			for (double y = y0; y < y1 || y == y0; y += spacing)
				for (double z = z0; z < z1 || z == z0; z += spacing)
					points.Add(new PointCloudPoint(x, y, z, 100, 1, 0, 0));
		return points;
	}

	/// <summary>
	/// Writes the points (GPS time in list order from startTime, step timeStep) as a coloured LAS file.
	/// </summary>
	public static string Write(string path, List<PointCloudPoint> points, double startTime = 1000, double timeStep = 0.001)
	{
		for (int i = 0; i < points.Count; i++)
			points[i].GpsTime = startTime + i * timeStep;
		var header = new laszip_header { point_data_format = 3, x_scale_factor = 0.0001, y_scale_factor = 0.0001, z_scale_factor = 0.0001 };
		Assert.True(LASZFileReadWrite.WriteLASZFile(path, points, header, out string error), error);
		return path;
	}

	public static List<PointCloudPoint> Read(string path)
	{
		Assert.True(LASZFileReadWrite.ReadLASZFile(path, out List<PointCloudPoint> points, out _, out string error), error);
		return points;
	}

	/// <summary>
	/// A ZEB trajectory (time x y z lines) along the given positions, one sample every timeStep.
	/// </summary>
	public static string WriteTrajectory(string path, IEnumerable<(double x, double y, double z)> positions, double startTime = 1000, double timeStep = 0.01)
	{
		var lines = positions.Select((p, i) => FormattableString.Invariant($"{startTime + i * timeStep:F4} {p.x:F4} {p.y:F4} {p.z:F4}"));
		System.IO.File.WriteAllLines(path, lines);
		return path;
	}
}
