using MathsLib;

namespace PointsLib.Navigation
{
    /// <summary>
    /// A latitude: the angle north (positive) or south of the equator.
    /// </summary>
    public class Latitude
    {
        public Angle Value { get; }

        public Latitude(Angle value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// A longitude: the angle east (positive) or west of the prime meridian.
    /// </summary>
    public class Longitude
    {
        public Angle Value { get; }

        public Longitude(Angle value)
        {
            Value = value;
        }
    }
}
