/*
 * Builds an L-shaped GPS walk as NMEA sentences, plus the same walk as a ZEB trajectory and LAS
 * cloud in a rotated, shifted local frame, and runs ZebGpsIntegrator on them. IntegrateGPS must
 * recover the rigid transform before the transformed trajectory, cloud and statistics can be
 * written. With only two fixes it fails, and the later write fails as well.
 */
using System.Globalization;
using GarviTor.DotSpatial.Utilities.Projections;
using GarviTor.GPS;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.ZEB.GPSIntegration;
using GarviTor.ZEB.GPSIntegration.Calibration;
using GarviTor.ZEB.GPSIntegration.Common;
using laszip.net;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// The ZEB Locate tool (073 on 089's base) runs the integrator its CreateIntegrator makes once the licence
// check has passed: IntegrateGPS, then the transformed trajectory and cloud, then the statistics.
public class ZebLocateTests : IDisposable
{
    /// <summary>
    /// The test's own projection and GpsProcessingOptions use the same projected EPSG code, so
    /// expected and produced map coordinates lie on one grid.
    /// </summary>
    private const int s_Epsg = 32630;
    private const double s_Yaw = 0.3;
    private readonly string m_Folder = Directory.CreateTempSubdirectory("zeblocate").FullName;

    public void Dispose() => Directory.Delete(m_Folder, true);

    /// <summary>
    /// The round-trip format in the invariant culture keeps every digit and always writes a dot as
    /// the decimal separator in the trajectory file.
    /// </summary>
    private static string F(double value) => value.ToString("R", CultureInfo.InvariantCulture);

    // An L-shaped walk: GPS fixes (NMEA, one a second from 12:00:00) and the same walk in the ZEB's own
    // frame, turned by s_Yaw and shifted, with a trajectory point at each fix time.
    private ZebGpsIntegrator WriteWalk(int fixes, out List<GeoXYZDataPoint> mapPositions, out List<GeoXYZDataPoint> localPositions)
    {
        var lla = new List<GeoLLADataPoint>();
        var nmea = new List<string>();
        for (int i = 0; i < fixes; i++)
        {
            // Latitude grows by 0.001 minutes over the first three steps, then longitude minutes
            // shrink. West of zero, a smaller value moves east, which turns the walk into an L.
            double latMinutes = 30 + 0.001 * Math.Min(i, 3);
            double lonMinutes = 7.5 - 0.001 * Math.Max(0, i - 3);
            lla.Add(new GeoLLADataPoint(51 + latMinutes / 60, -(lonMinutes / 60), 40 + i));
            // The time field 1200ss.00 pairs fix i with trajectory time 43200 + i, which is 12 h
            // in seconds plus i. Each position is written as degrees followed by zero-padded
            // minutes, and the altitude 40 + i matches the LLA height.
            nmea.Add($"$GPGGA,1200{i:00}.00,51{latMinutes.ToString("00.000000", CultureInfo.InvariantCulture)},N,000{lonMinutes.ToString("00.000000", CultureInfo.InvariantCulture)},W,4,12,0.8,{40 + i}.0,M,47.0,M,,*00");
        }
        Assert.True(Projecting.ProjectFromLatLong(s_Epsg, lla, out mapPositions, out string error), error);
        GeoXYZDataPoint origin = mapPositions[0];
        localPositions = mapPositions.Select(p =>
        {
            double dx = p.X - origin.X + 5, dy = p.Y - origin.Y - 3;
            // Each position is taken relative to the first fix, offset by (5, -3), rotated by
            // -s_Yaw and lowered by 100. For example, the first fix becomes about (3.890, -4.344).
            // The integrator must therefore find a rotation of +s_Yaw and a Z shift of +100.
            return new GeoXYZDataPoint(Math.Cos(-s_Yaw) * dx - Math.Sin(-s_Yaw) * dy, Math.Sin(-s_Yaw) * dx + Math.Cos(-s_Yaw) * dy, p.Z - 100);
        }).ToList();

        string gpsFile = Path.Combine(m_Folder, "gps.nmea");
        File.WriteAllLines(gpsFile, nmea);
        string trajectoryFile = Path.Combine(m_Folder, "zeb.txt");
        File.WriteAllLines(trajectoryFile, localPositions.Select((p, i) => $"{43200 + i} {F(p.X)} {F(p.Y)} {F(p.Z)}"));
        string cloudFile = Path.Combine(m_Folder, "cloud.las");
        // Millimetre scale factors quantise the cloud coordinates, which is why cloud points get a
        // 0.002 tolerance against 0.001 for the trajectory.
        var header = new laszip_header { point_data_format = 1, x_scale_factor = 0.001, y_scale_factor = 0.001, z_scale_factor = 0.001 };
        Assert.True(LASZFileReadWrite.WriteLASZFile(cloudFile, localPositions.Select(p => new PointCloudPoint(p.X, p.Y, p.Z, 0, 1, 0, 43200)).ToList(), header, out error), error);

        var options = new GpsProcessingOptions { GpsDataType = GpsDataType.NMEA_GGA_Only, EpsgCode = s_Epsg };
        return new ZebGpsIntegrator(trajectoryFile, gpsFile, cloudFile, Path.Combine(m_Folder, "out", "cloud_geo.las"), new GpsSystemCalibrationInfo(), options);
    }

    [Fact]
    public void TheTrajectoryAndCloudArePlacedOnTheProjectedGpsPositions()
    {
        ZebGpsIntegrator integrator = WriteWalk(7, out var mapPositions, out _);

        Assert.True(integrator.IntegrateGPS(out string error), error);
        Assert.Equal(7, integrator.GpsPointsUsed);
        // The local walk is an exact rigid copy of the projected one, so the fit leaves almost no
        // residual.
        Assert.True(integrator.RmsError < 0.001, $"RMS {integrator.RmsError}");
        Assert.Equal(Math.Cos(s_Yaw), integrator.Transformation[0, 0], 6);
        Assert.Equal(100, integrator.Transformation[2, 3], 6);

        Assert.True(integrator.WriteTransformedTrajectoryToFiles(out error), error);
        Assert.True(RevoTrajectoryPoint.CreateFromFile(integrator.OutputTrajectoryFilePath, out var trajectory, out error), error);
        Assert.True(LASZFileReadWrite.ReadLASZFile(integrator.OutputFilePath, out List<PointCloudPoint> cloud, out _, out error), error);
        for (int i = 0; i < mapPositions.Count; i++)
        {
            Assert.Equal(mapPositions[i].X, trajectory[i].X, 0.001);
            Assert.Equal(mapPositions[i].Y, trajectory[i].Y, 0.001);
            Assert.Equal(mapPositions[i].Z, trajectory[i].Z, 0.001);
            Assert.Equal(mapPositions[i].X, cloud[i].X, 0.002);
            Assert.Equal(mapPositions[i].Y, cloud[i].Y, 0.002);
        }

        string statistics = Path.Combine(m_Folder, "stats.json");
        Assert.True(integrator.WriteProcessingInformationToFile(statistics, out error), error);
        Assert.Contains("\"gpsPointsUsed\": 7", File.ReadAllText(statistics));
    }

    [Fact]
    public void TooFewGpsPositionsOnTheTrajectoryFail()
    {
        ZebGpsIntegrator integrator = WriteWalk(2, out _, out _);

        Assert.False(integrator.IntegrateGPS(out string error));
        Assert.Contains("at least 3", error);
        // Writing the transformed trajectory only succeeds after a successful IntegrateGPS.
        Assert.False(integrator.WriteTransformedTrajectoryToFiles(out _));
    }
}
