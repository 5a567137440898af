/*
 * Builds a synthetic room whose four walls are turned 20 degrees about Z, writes it as LAS with a
 * two-line trajectory, and checks that the orientation processor recovers that yaw to two decimal
 * places.
 */
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.ZEBClouds;
using laszip.net;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// CloudOrientation (120, used by the vertical profiler) finds the yaw of a scanned room's walls.
public class CloudOrientationTests : IDisposable
{
    private readonly string m_Folder = Directory.CreateTempSubdirectory("orientation").FullName;

    public void Dispose() => Directory.Delete(m_Folder, true);

    [Fact]
    public void TheWallsOfARoomTurnedBy20DegreesGiveItsOrientation()
    {
        double yaw = 20 * Math.PI / 180, cos = Math.Cos(yaw), sin = Math.Sin(yaw);
        var points = new List<PointCloudPoint>();
        // Rotates each point by the yaw about Z: (x, y) becomes (x cos − y sin, x sin + y cos).
        void Add(double x, double y, double z) => points.Add(new PointCloudPoint(cos * x - sin * y, sin * x + cos * y, z, 100, 1, 0, 10));
        // Each wall is a 4 m wide, 2 m high grid at 0.1 m spacing, 3 m from the centre in x or in
        // y.
        for (double a = -2; a <= 2; a += 0.1)
            for (double z = 0; z <= 2; z += 0.1)
            {
                Add(a, 3, z);
                Add(a, -3, z);
                Add(3, a, z);
                Add(-3, a, z);
            }
        string cloud = Path.Combine(m_Folder, "room.las");
        var header = new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 };
        Assert.True(LASZFileReadWrite.WriteLASZFile(cloud, points, header, out string error), error);
        string trajectory = Path.Combine(m_Folder, "traj.txt");
        File.WriteAllLines(trajectory, new[] { "0 0 0 1", "20 0.1 0 1" });

        bool ok = new CloudOrientation(cloud, trajectory, 1, 12, null).Process(out double angle, out error);

        Assert.True(ok, error);
        Assert.Equal(yaw, angle, 2);
    }
}
