using PointsLib.Navigation;
namespace PointsLib.CoordinateConverters;

/// <summary>
/// Converts between geodesic coordinates and local Cartesian coordinates in metres.
/// </summary>
public interface ICoordinateConverter
{
    /// <summary>
    /// Convert from Geodesic Coordinates to the I3DCoordinates (metres)
    /// In the construction it will be specified, whether the Z coordinate of the I3D will be the altitude or the height
    /// </summary>
    /// <param name="geo_coordinate">Geodesic Coordinates</param>
    /// <returns>local coordinates</returns>
    I3DCoordinate GeoToI3DCoordinates(IGeoCoordinate geo_coordinate);

    /// <summary>
    /// Convert from local I3D Cartesian coordinates to geodesic coordinates
    /// </summary>
    /// <param name="coordinate">I3DCoordinate</param>
    /// <returns>Geographic Coordinates</returns>
    IGeoCoordinate I3DToGeoCoordiantes(I3DCoordinate coordinate);
}
