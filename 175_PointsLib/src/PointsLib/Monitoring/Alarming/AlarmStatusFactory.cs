using System.Collections.Generic;

namespace PointsLib.Monitoring.Alarming
{
    /// <summary>
    /// Creates the status an alarm reports after a check.
    /// </summary>
    public static class AlarmStatusFactory
    {
        /// <summary>The alarm went off at the given level, set off by the given points.</summary>
        public static IAlarmStatus CreateTriggered(IAlarm alarm, byte alarmLevel, IEnumerable<IDisplacedPoint> triggeringPoints)
            => AlarmStatus.NewSTriggered(alarm, alarmLevel, triggeringPoints);

        public static IAlarmStatus CreateUntriggered(IAlarm alarm) => AlarmStatus.NewSUntriggered(alarm);
    }
}
