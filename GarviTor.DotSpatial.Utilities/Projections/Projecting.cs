using System;
using System.Collections.Generic;
using GarviTor.Spatial;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace GarviTor.DotSpatial.Utilities.Projections
{
    /// <summary>
    /// Projects WGS 84 latitude/longitude into a map coordinate system given by its EPSG code. The
    /// systems known here are the WGS 84 / UTM zones (EPSG 32601-32660 north, 32701-32760 south).
    /// </summary>
    public static class Projecting
    {
        private const int s_UtmNorthFirstCode = 32601;
        private const int s_UtmSouthFirstCode = 32701;
        private const int s_UtmZoneCount = 60;

        /// <summary>True if points can be projected into the coordinate system with this EPSG code.</summary>
        public static bool IsEpsgCodeRecognised(int epsgCode)
        {
            return TryGetUtmZone(epsgCode, out _, out _);
        }

        /// <summary>
        /// Projects latitude/longitude (degrees) and altitude (metres) into easting, northing and height.
        /// </summary>
        public static bool ProjectFromLatLong(int epsgCode, IList<GeoLLADataPoint> points, out List<GeoXYZDataPoint> projectedPoints, out string errorMessage)
        {
            projectedPoints = null;
            if (!TryGetUtmZone(epsgCode, out int zone, out bool north))
            {
                errorMessage = $"EPSG code {epsgCode} not recognised.";
                return false;
            }
            try
            {
                ICoordinateTransformation transformation = new CoordinateTransformationFactory().CreateFromCoordinateSystems(
                    GeographicCoordinateSystem.WGS84, ProjectedCoordinateSystem.WGS84_UTM(zone, north));
                projectedPoints = new List<GeoXYZDataPoint>(points.Count);
                foreach (GeoLLADataPoint point in points)
                {
                    (double easting, double northing) = transformation.MathTransform.Transform(point.Longitude, point.Latitude);
                    projectedPoints.Add(new GeoXYZDataPoint(easting, northing, point.Altitude));
                }
            }
            catch (Exception e)
            {
                errorMessage = $"Projection error ({e.Message}).";
                projectedPoints = null;
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }

        private static bool TryGetUtmZone(int epsgCode, out int zone, out bool north)
        {
            north = epsgCode < s_UtmSouthFirstCode;
            zone = epsgCode - (north ? s_UtmNorthFirstCode : s_UtmSouthFirstCode) + 1;
            return zone >= 1 && zone <= s_UtmZoneCount;
        }
    }
}
