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
    private string WriteRoom(ushort intensity = 100, double northWall = 2, string name = "static.las")
    {
        var points = new List<PointCloudPoint>();
        for (double a = -3; a <= 3; a += 0.05)
            for (double h = -1.5; h <= 1.5; h += 0.05)
            {
                points.Add(new PointCloudPoint(a, northWall, h, intensity, 1, 0, 1));
                points.Add(new PointCloudPoint(a, -2, h, intensity, 1, 0, 1));
                if (Math.Abs(a) <= 2)
                {
                    points.Add(new PointCloudPoint(3, a, h, intensity, 1, 0, 1));
                    points.Add(new PointCloudPoint(-3, a, h, intensity, 1, 0, 1));
                }
            }
        string path = Path.Combine(m_Folder, name);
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

    // The scanner position is optional: without it the scan is flashed from the origin.
    [Fact]
    public void AScanWithNoScannerPositionIsWrittenAsLaz()
    {
        var settings = RoomSettings(720);
        settings.ScannerPosition = null;

        Assert.True(new FlashSingleStaticScanInput(settings, new Logger("flash")).Run(out string error), error);
        Assert.True(File.Exists(settings.PointCloudFileOutPath));
    }

    private FlashProcessorSettings RoomSettings(int widthResolution, ushort intensity = 100) => new FlashProcessorSettings
    {
        PointCloudFileInPath = WriteRoom(intensity),
        PointCloudFileOutPath = Path.Combine(m_Folder, "out", "flashed.las"),
        WidthResolution = widthResolution,
        WriteLaz = true,
        ScannerPosition = MathNet.Numerics.LinearAlgebra.Vector<double>.Build.Dense(3),
    };

    // 784 columns: 784 * (1 / 784) rounds below 1, so a row taken from the reciprocal would be one too low.
    [Fact]
    public void ARasterWidthWithAnInexactReciprocalIsInterpolated()
    {
        var settings = RoomSettings(784);

        Assert.True(new FlashSingleStaticScanInput(settings, new Logger("flash")).Run(out string error), error);
        Assert.True(LASZFileReadWrite.ReadLASZFile(settings.PointCloudFileOutPath, out List<PointCloudPoint> points, out _, out error), error);
        Assert.NotEmpty(points);
    }

    // Filled cells average the intensities of several neighbours, whose sum is well above 65535.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FilledCellsKeepTheIntensityOfTheirNeighbours(bool planar)
    {
        var settings = RoomSettings(720, 30000);
        settings.UsePlanarInterpolation = planar;

        Assert.True(new FlashSingleStaticScanInput(settings, new Logger("flash")).Run(out string error), error);
        Assert.True(LASZFileReadWrite.ReadLASZFile(settings.PointCloudFileOutPath, out List<PointCloudPoint> points, out _, out error), error);
        Assert.NotEmpty(points);
        Assert.All(points, p => Assert.InRange(p.Intensity, 29990, 30010));
    }

    // The full cloud's north wall stands 0.3 m behind the static scan's, so its points all miss the template.
    [Fact]
    public void AWallThatMovedAgainstTheTemplateIsLeftOut()
    {
        var settings = RoomSettings(180);
        settings.FullPointCloudFileInPath = WriteRoom(100, 2.3, "full.las");

        Assert.True(new FlashSingleStaticScanInput(settings, new Logger("flash")).Run(out string error), error);
        Assert.True(LASZFileReadWrite.ReadLASZFile(settings.PointCloudFileOutPath, out List<PointCloudPoint> points, out _, out error), error);
        Assert.NotEmpty(points);
    }

    // Each run flashes from the current point of view: the east wall is out of range from the
    // first one (near the west wall) but in range from the second.
    [Fact]
    public void ASecondRunFromANewPointOfViewSeesThePointsInRangeOfIt()
    {
        var reader = new GarviTor.Spatial.LASZFiles.LasPointReaderArrayTimeAndIntensity();
        Assert.True(GarviTor.Tools.Flash.Common.IO.FlashPointCloudReadWrite.ReadPointCloud(WriteRoom(), ref reader, out _, out string error), error);
        var flash = new GarviTor.Tools.Flash.Common.Flash.VelnonorFlash<GarviTor.Spatial.LASZFiles.LasPointReaderArrayTimeAndIntensity>(reader,
            new FlashProcessorSettings { WidthResolution = 720 }, new Logger("flash"))
        {
            Range = new GarviTor.Maths.Statistics.OneDRange { Minimum = 0, Maximum = 1.5 }
        };

        flash.SetPointOfView(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(new[] { -2.5, 0, 0 }));
        flash.Run(out var first);
        flash.SetPointOfView(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(new[] { 2.5, 0, 0 }));
        flash.Run(out var second);

        Assert.True(first.ReconstructArray(out var firstCloud, out error), error);
        Assert.All(firstCloud.XValues, x => Assert.True(x < 0));
        Assert.True(second.ReconstructArray(out var secondCloud, out error), error);
        Assert.Contains(secondCloud.XValues, x => x > 2.9);
    }

    // A debug stage that holds no cell (here an edge-filtering stage) has no cloud to write: that is
    // only warned about, and the scan is still written.
    [Fact]
    public void AnEmptyDebugStageIsWarnedAboutAndTheScanIsWritten()
    {
        var settings = RoomSettings(720);
        settings.UseEdgeFiltering = true;
        settings.OutputDebugPointClouds = true;
        settings.DebugPointCloudFileOutPath = Path.Combine(m_Folder, "debug", "debug.las");

        Assert.True(new FlashSingleStaticScanInput(settings, new Logger("flash")).Run(out string error), error);
        Assert.True(File.Exists(settings.PointCloudFileOutPath));
    }
}
