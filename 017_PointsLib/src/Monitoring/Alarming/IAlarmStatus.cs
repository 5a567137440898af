/*
 * Result of checking an alarm: the alarm, its level, whether it is triggered, the triggering
 * displaced points and a status text.
 */
using System.Collections.Generic;


namespace PointsLib.Monitoring.Alarming
{
    public interface IAlarmStatus
    {
        IAlarm Alarm { get; }
        byte AlarmLevel { get; }
        bool IsTriggered { get; }
        IEnumerable<IDisplacedPoint> TriggeringPoints { get; }
        string StatusDescriptor { get; }
    }
}
