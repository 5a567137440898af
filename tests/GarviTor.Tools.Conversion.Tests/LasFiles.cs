/*
 * Writes count synthetic points to cloud.las in the folder and returns its path: x rises 0.1 m per
 * point, y and z repeat every 3 and 5 points, and intensity and GPS time both rise by one per
 * point from 100 and 1000.
 */
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using laszip.net;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// Writes the small LAS clouds the tool tests read.
internal static class LasFiles
{
    public static string WriteCloud(string folder, int count)
    {
        var points = new List<PointCloudPoint>();
        for (int i = 0; i < count; i++)
            points.Add(new PointCloudPoint(i * 0.1, (i % 3) * 0.2, (i % 5) * 0.05, (ushort)(100 + i), 1, 0, 1000 + i));
        string path = Path.Combine(folder, "cloud.las");
        var header = new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 };
        Assert.True(LASZFileReadWrite.WriteLASZFile(path, points, header, out string error), error);
        return path;
    }
}
