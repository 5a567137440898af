/*
 * Holds one trajectory sample: a GeoLLADataPoint built from latitude, longitude and altitude, plus
 * a timestamp and an accuracy value. All three stay settable after construction.
 */
using GarviTor.Spatial;
using MoreLinq;

namespace GarviTor.GPS.DataStructures
{
    //Represents a GPS trajectory position with its timestamp and accuracy
    public class GpsTrajectoryLLAData
    {
        public double Timestamp { get; set; }
        public double Accuracy { get; set; }
        public GeoLLADataPoint LLA;

        public GpsTrajectoryLLAData(double latitude, double longitude, double altitude, double time, double accuracy)
        {
            LLA = new GeoLLADataPoint(latitude, longitude, altitude);
            Timestamp = time;
            Accuracy = accuracy;
        }
    }

}
