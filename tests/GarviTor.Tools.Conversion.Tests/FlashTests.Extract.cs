/*
 * Checks static extraction from a mobile cloud: each user event in the diagnostics file picks a
 * stationary period of the trajectory, the cloud points timed inside that period go to a numbered
 * file, and the rest go to a remaining file. Write builds the trajectory, cloud and diagnostics
 * and returns a configured extractor; Read loads one output file from the out folder.
 */
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Tools.Flash.Common;
using laszip.net;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// FlashTool ExtractStatics (069) runs FlashMultipleStaticExtraction once its licence check has passed.
public class FlashExtractStaticsTests : IDisposable
{
    private readonly string m_Folder = Directory.CreateTempSubdirectory("flashextract").FullName;

    public void Dispose() => Directory.Delete(m_Folder, true);

    // A walk at 100 Hz that stands still from 5 s to 25 s at x = 0 and from 35 s to 55 s at x = 10,
    // a cloud point every 0.1 s, and user events at the given times.
    private FlashMultipleStaticExtraction Write(bool requireStationaryScanner, params double[] userEvents)
    {
        // Moves at 1 m/s in x except during the two stops, so X(30) = 5 and X(50) = 10.
        double X(double t) => t < 5 ? t - 5 : t < 25 ? 0 : t < 35 ? t - 25 : t < 55 ? 10 : t - 45;
        string trajectory = Path.Combine(m_Folder, "traj.txt");
        File.WriteAllLines(trajectory, Enumerable.Range(0, 6001).Select(i => i / 100.0).Select(t => FormattableString.Invariant($"{t} {X(t)} 0 1")));
        string cloud = Path.Combine(m_Folder, "mobile.las");
        // 600 points from 0 to 59.9 s, each 2 m ahead of the trajectory in x, so the two stops
        // give points at x = 2 and x = 12.
        var points = Enumerable.Range(0, 600).Select(i => i / 10.0).Select(t => new PointCloudPoint(X(t) + 2, 1, 1, 100, 1, 0, t)).ToList();
        var header = new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 };
        Assert.True(LASZFileReadWrite.WriteLASZFile(cloud, points, header, out string error), error);
        string diagnostics = Path.Combine(m_Folder, "diagnostics.txt");
        // Each event line uses its time both as the diag time and as the static scan time.
        File.WriteAllLines(diagnostics, userEvents.Select((t, i) => FormattableString.Invariant($"{{diag: ['{t}', '{i}', 'scanner'], status: [{{kv: ['Start static scan', '{t}']}}]}}")));

        var flash = new FlashProcessorSettings { PointCloudFileInPath = cloud, PointCloudFileOutPath = Path.Combine(m_Folder, "out", "statics.las"), PerformFlash = false, WriteLaz = true };
        var statics = new StaticExtractionSettings { TrajectoryFileIn = trajectory, DiagnosticsFileIn = diagnostics, RequireStationaryScanner = requireStationaryScanner };
        return new FlashMultipleStaticExtraction(flash, statics, new ColouriserProcessorSettings(), new Logger("flash"));
    }

    private List<PointCloudPoint> Read(string name)
    {
        Assert.True(LASZFileReadWrite.ReadLASZFile(Path.Combine(m_Folder, "out", name), out List<PointCloudPoint> points, out _, out string error), error);
        return points;
    }

    [Fact]
    public void EachUserEventTakesTheStationaryPeriodItFallsInOrPrecedes()
    {
        // The event at 10 s lies inside the first stop; the one at 30 s comes while moving, before
        // the second stop.
        Assert.True(Write(false, 10, 30).Run(out string error), error);

        List<PointCloudPoint> first = Read("statics_S01.las"), second = Read("statics_S02.las");
        Assert.NotEmpty(first);
        Assert.All(first, p => Assert.InRange(p.GpsTime, 5, 25));
        Assert.All(first, p => Assert.Equal(2, p.X, 3));
        Assert.NotEmpty(second);
        Assert.All(second, p => Assert.InRange(p.GpsTime, 35, 55));
        Assert.All(second, p => Assert.Equal(12, p.X, 3));
        // The three files together hold all 600 points.
        Assert.Equal(600, first.Count + second.Count + Read("statics_Remaining.las").Count);
    }

    [Fact]
    public void WithAStationaryScannerRequiredAnEventWhileMovingIsDropped()
    {
        Assert.True(Write(true, 10, 30).Run(out string error), error);

        Assert.All(Read("statics_S01.las"), p => Assert.InRange(p.GpsTime, 5, 25));
        // The event at 30 s, taken while moving, yields no second file.
        Assert.False(File.Exists(Path.Combine(m_Folder, "out", "statics_S02.las")));
    }
}
