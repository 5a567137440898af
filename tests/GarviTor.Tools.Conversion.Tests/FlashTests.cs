using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Tools.Flash.Common;
using laszip.net;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// FlashTool SingleStatic (069) runs FlashSingleStaticScanInput once its licence check has passed.
public class FlashTests : IDisposable
{
    private readonly string m_Folder = Directory.CreateTempSubdirectory("flash").FullName;

    public void Dispose() => Directory.Delete(m_Folder, true);

    // A static scan from the origin: the walls of a 6 m x 4 m x 3 m room, sampled every 5 cm.
    private string WriteRoom()
    {
        var points = new List<PointCloudPoint>();
        for (double a = -3; a <= 3; a += 0.05)
            for (double h = -1.5; h <= 1.5; h += 0.05)
            {
                points.Add(new PointCloudPoint(a, 2, h, 100, 1, 0, 1));
                points.Add(new PointCloudPoint(a, -2, h, 100, 1, 0, 1));
                if (Math.Abs(a) <= 2)
                {
                    points.Add(new PointCloudPoint(3, a, h, 100, 1, 0, 1));
                    points.Add(new PointCloudPoint(-3, a, h, 100, 1, 0, 1));
                }
            }
        string path = Path.Combine(m_Folder, "static.las");
        var header = new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 };
        Assert.True(LASZFileReadWrite.WriteLASZFile(path, points, header, out string error), error);
        return path;
    }

    [Fact]
    public void AStaticScanIsResampledAndWritten()
    {
        var settings = new FlashProcessorSettings
        {
            PointCloudFileInPath = WriteRoom(),
            PointCloudFileOutPath = Path.Combine(m_Folder, "out", "flashed.las"),
            WidthResolution = 720,
            WriteLaz = true,
            ScannerPosition = MathNet.Numerics.LinearAlgebra.Vector<double>.Build.Dense(3),
        };

        bool ok = new FlashSingleStaticScanInput(settings, new Logger("flash")).Run(out string error);

        Assert.True(ok, error);
        Assert.True(LASZFileReadWrite.ReadLASZFile(settings.PointCloudFileOutPath, out List<PointCloudPoint> points, out _, out error), error);
        Assert.NotEmpty(points);
        Assert.All(points, p => Assert.InRange(Math.Max(Math.Abs(p.X) / 3, Math.Abs(p.Y) / 2), 0.9, 1.1));
    }
}
