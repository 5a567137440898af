/*
 * Holds a monitorable point together with its tunnel classification, as two public fields.
 */
namespace PointsLib.Monitoring
{
    public class ClassifiedTunnelPoint
    {
        public IMonitorable Point;
        public TunnelPointClassification Classification;
    }
}
