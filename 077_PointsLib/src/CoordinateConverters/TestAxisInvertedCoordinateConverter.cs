/*
 * Converts between a test geo-coordinate type and 3D Cartesian coordinates by negating all three
 * axes, so converting one way and then back gives the original values. GeoToI3DCoordinates accepts
 * only the exact TestAxisInvertedCoordinates type. I3DToGeoCoordiantes accepts any I3DCoordinate.
 * TestAxisInvertedCoordinates is a PointXYZ that also implements IGeoCoordinate.
 */
using PointsLib.Localisation;
using PointsLib.Navigation;
using System;

namespace PointsLib.CoordinateConverters {
    public class TestAxisInvertedCoordinateConverter : ICoordinateConverter {
        #region Constructors
        public TestAxisInvertedCoordinateConverter() { ; }
        #endregion

        #region Interface Functions
        /// <summary>
        /// Changes geo-coordinates to 3D Cartesian coordinates (right-hand rule)
        /// </summary>
        public I3DCoordinate GeoToI3DCoordinates(IGeoCoordinate geo_coordinate) {
            // The check compares exact runtime types, so even a subclass of
            // TestAxisInvertedCoordinates is rejected. A null argument fails at GetType with
            // NullReferenceException rather than ArgumentException.
            if (typeof(TestAxisInvertedCoordinates) != geo_coordinate.GetType())
                throw new ArgumentException(locals.TYPE_OF_GEO_COORDINATE_MUST_MATCH_CONVERTER, nameof(geo_coordinate));
            TestAxisInvertedCoordinates test_axis_inverted_coordinate = (TestAxisInvertedCoordinates)geo_coordinate;
            // Each axis is negated, so (1, -2, 3) becomes (-1, 2, -3).
            return CoordinateFactory.Create3DCartesian(
                -test_axis_inverted_coordinate.X,
                -test_axis_inverted_coordinate.Y,
                -test_axis_inverted_coordinate.Z);
        }

        /// <summary>
        /// Changes 3D Cartesian coordinates (right-hand rule) to TestAxisInvertedGeoCoordinates
        /// </summary>
        public IGeoCoordinate I3DToGeoCoordiantes(I3DCoordinate coordinate) {
            return new TestAxisInvertedCoordinates(
                -coordinate.X,
                -coordinate.Y,
                -coordinate.Z);
        }
        #endregion
    }

    public class TestAxisInvertedCoordinates : PointXYZ, IGeoCoordinate {
        #region Constructors
        public TestAxisInvertedCoordinates(double x, double y, double z) : base(x, y, z) { ; }
        #endregion
    }
}
