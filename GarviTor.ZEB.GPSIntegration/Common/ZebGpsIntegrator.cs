using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.DotSpatial.Utilities.Projections;
using GarviTor.GPS.DataStructures;
using GarviTor.GPS.GPSFileReaders;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.ZEB.GPSIntegration.Calibration;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.ZEB.GPSIntegration.Common
{
    /// <summary>
    /// Places a ZEB trajectory in a map frame from the GPS positions recorded during the scan. The SLAM
    /// trajectory is levelled, so the transformation is a turn about the vertical plus a shift: the GPS
    /// antenna position on the trajectory (scanner position plus the lever arm turned by the scanner's
    /// orientation) at each GPS time is fitted to the projected GPS position by least squares.
    /// </summary>
    public class ZebGpsIntegrator : GpsIntegrationBase
    {
        private const int s_MinimumMatchedPoints = 3;
        private const double s_MinimumHorizontalSpread = 1.0;
        private const double s_SecondsPerDay = 86400;

        public ZebGpsIntegrator(string zebTrajectoryFile, string gpsTrajectoryFile, string pointCloudFile, string outputPointCloudFile,
            GpsSystemCalibrationInfo calibrationInfo, GpsProcessingOptions processingOptions)
            : base(zebTrajectoryFile, gpsTrajectoryFile, pointCloudFile, outputPointCloudFile, calibrationInfo, processingOptions)
        {
        }

        public override bool IntegrateGPS(out string errorMessage)
        {
            IGpsTrajectoryFileReader reader = GpsTrajectoryReaderFactory.CreateGpsHandler(ProcessingOptions.GpsDataType, ProcessingOptions.UseEllipsoidalHeight);
            if (reader == null)
            {
                errorMessage = "GPS data type not supported.";
                return false;
            }
            if (!reader.ReadGpsData(GpsTrajectoryFile, null, out IList<GpsTrajectoryLLAData> gpsData, out errorMessage))
                return false;
            GpsPointsRead = gpsData.Count;

            List<GpsTrajectoryLLAData> accepted = gpsData.Where(x => !ProcessingOptions.GpsAccuracyThreshold.HasValue || x.Accuracy <= ProcessingOptions.GpsAccuracyThreshold.Value).ToList();
            if (!Projecting.ProjectFromLatLong(ProcessingOptions.EpsgCode, accepted.Select(x => x.LLA).ToList(), out List<GeoXYZDataPoint> mapPositions, out errorMessage))
                return false;
            double additionalHeight = ProcessingOptions.AdditionalHeight ?? 0;

            if (!RevoTrajectoryPoint.CreateFromFile(ZebTrajectoryFile, out RevoTrajectoryPoint[] trajectory, out errorMessage))
                return false;
            trajectory = trajectory.OrderBy(x => x.TimeStamp).ToArray();
            double[] trajectoryTimes = trajectory.Select(x => x.TimeStamp).ToArray();

            // GPS times of day (as NMEA gives them) are placed on the trajectory's UTC day.
            bool timesOfDay = accepted.All(x => x.Timestamp < s_SecondsPerDay) && trajectoryTimes[0] >= s_SecondsPerDay;
            double dayStart = timesOfDay ? Math.Floor(trajectoryTimes[0] / s_SecondsPerDay) * s_SecondsPerDay : 0;

            var antennaPositions = new List<GeoXYZDataPoint>();
            var matchedMapPositions = new List<GeoXYZDataPoint>();
            for (int i = 0; i < accepted.Count; i++)
            {
                if (!AntennaPositionAt(trajectory, trajectoryTimes, accepted[i].Timestamp + dayStart, out GeoXYZDataPoint antenna))
                    continue;
                antennaPositions.Add(antenna);
                matchedMapPositions.Add(new GeoXYZDataPoint(mapPositions[i].X, mapPositions[i].Y, mapPositions[i].Z + additionalHeight));
            }
            GpsPointsUsed = antennaPositions.Count;
            if (GpsPointsUsed < s_MinimumMatchedPoints)
            {
                errorMessage = $"Only {GpsPointsUsed} GPS positions lie within the trajectory's time span; at least {s_MinimumMatchedPoints} are needed.";
                return false;
            }

            return FitTransformation(antennaPositions, matchedMapPositions, out errorMessage);
        }

        // The antenna position at a time within the trajectory: positions interpolated linearly, the
        // orientation of the nearer trajectory point.
        private bool AntennaPositionAt(RevoTrajectoryPoint[] trajectory, double[] times, double time, out GeoXYZDataPoint antenna)
        {
            antenna = null;
            int index = Array.BinarySearch(times, time);
            if (index < 0)
                index = ~index;
            if (index >= times.Length || (index == 0 && time < times[0]))
                return false;
            RevoTrajectoryPoint after = trajectory[index];
            RevoTrajectoryPoint before = index > 0 ? trajectory[index - 1] : after;
            double span = after.TimeStamp - before.TimeStamp;
            double fraction = span > 0 ? (time - before.TimeStamp) / span : 0;
            RevoTrajectoryPoint nearer = fraction < 0.5 ? before : after;

            double lx = CalibrationInfo.LeverArmX, ly = CalibrationInfo.LeverArmY, lz = CalibrationInfo.LeverArmZ;
            if (nearer.HasOrientation)
                Rotate(nearer.QW, nearer.QX, nearer.QY, nearer.QZ, ref lx, ref ly, ref lz);
            antenna = new GeoXYZDataPoint(
                before.X + fraction * (after.X - before.X) + lx,
                before.Y + fraction * (after.Y - before.Y) + ly,
                before.Z + fraction * (after.Z - before.Z) + lz);
            return true;
        }

        // Turns a vector by a unit quaternion.
        private static void Rotate(double w, double x, double y, double z, ref double vx, ref double vy, ref double vz)
        {
            double norm = Math.Sqrt(w * w + x * x + y * y + z * z);
            w /= norm; x /= norm; y /= norm; z /= norm;
            double tx = 2 * (y * vz - z * vy), ty = 2 * (z * vx - x * vz), tz = 2 * (x * vy - y * vx);
            double rx = vx + w * tx + (y * tz - z * ty);
            double ry = vy + w * ty + (z * tx - x * tz);
            double rz = vz + w * tz + (x * ty - y * tx);
            vx = rx; vy = ry; vz = rz;
        }

        // Least-squares turn about Z and shift taking the antenna positions to the map positions.
        private bool FitTransformation(List<GeoXYZDataPoint> local, List<GeoXYZDataPoint> map, out string errorMessage)
        {
            int n = local.Count;
            double lx = local.Average(p => p.X), ly = local.Average(p => p.Y), lz = local.Average(p => p.Z);
            double mx = map.Average(p => p.X), my = map.Average(p => p.Y), mz = map.Average(p => p.Z);
            double cross = 0, dot = 0, spread = 0;
            for (int i = 0; i < n; i++)
            {
                double ax = local[i].X - lx, ay = local[i].Y - ly;
                double bx = map[i].X - mx, by = map[i].Y - my;
                cross += ax * by - ay * bx;
                dot += ax * bx + ay * by;
                spread = Math.Max(spread, Math.Sqrt(ax * ax + ay * ay));
            }
            if (spread < s_MinimumHorizontalSpread)
            {
                errorMessage = "The GPS positions used are too close together to fix the trajectory's heading.";
                return false;
            }
            double yaw = Math.Atan2(cross, dot);
            double cos = Math.Cos(yaw), sin = Math.Sin(yaw);
            Matrix<double> transformation = Matrix<double>.Build.DenseIdentity(4);
            transformation[0, 0] = cos;
            transformation[0, 1] = -sin;
            transformation[1, 0] = sin;
            transformation[1, 1] = cos;
            transformation[0, 3] = mx - (cos * lx - sin * ly);
            transformation[1, 3] = my - (sin * lx + cos * ly);
            transformation[2, 3] = mz - lz;

            double sumSquares = 0, maximum = 0;
            for (int i = 0; i < n; i++)
            {
                double dx = cos * local[i].X - sin * local[i].Y + transformation[0, 3] - map[i].X;
                double dy = sin * local[i].X + cos * local[i].Y + transformation[1, 3] - map[i].Y;
                double dz = local[i].Z + transformation[2, 3] - map[i].Z;
                double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                sumSquares += distance * distance;
                maximum = Math.Max(maximum, distance);
            }
            RmsError = Math.Sqrt(sumSquares / n);
            MaximumError = maximum;
            Transformation = transformation;
            errorMessage = string.Empty;
            return true;
        }
    }
}
