using System.Collections.Generic;


namespace PointsLib.Monitoring.Alarming
{
    /// <summary>
    /// A named alarm over a set of monitored points, checked against a displaced point set.
    /// </summary>
    public interface IAlarm : IUniquelyIdentifiable
    {
        string Name { get; set; }
        IEnumerable<IMonitorable> Points { get; }
        string PresentationName { get; }
        IAlarmStatus CheckStatus(IDisplacedPointSet<IDisplacedPoint> pointset);

        /// <summary>
        /// Returns the path where the alarm was actually saved, which may differ from the directory
        /// passed in.
        /// </summary>
        string Save(string directory); // directory to save to, return path to actually saved location.
    }
}
