using System.Collections.Generic;

namespace GarviTor.Spatial.DataStructures
{
	/// <summary>
	/// A user event found in a scanner's diagnostics log, placed on the trajectory: its kind,
	/// time, position and, where the trajectory gives them, roll, pitch and heading (degrees).
	/// The identifying strings of each kind come from UserEventTypeMetadataPairs, as for UserEvent.
	/// </summary>
	public class DiagnosticsUserEvent
	{
		public enum UserEventType { Static, Reference, PointOfInterest, StaticControlPoint, ReferencePoint, ControlPointManual, Point, Waypoint }

		public UserEventType Type { get; }

		public double Time { get; }

		public GeoXYZDataPoint Position { get; }

		public double? Roll { get; }

		public double? Pitch { get; }

		public double? Heading { get; }

		public string DignosticsMessageIdentifyingString => UserEventTypeMetadataPairs[Type].DignosticsMessageIdentifyingString;

		public string ControlPointNameIdentifyingCharacters => UserEventTypeMetadataPairs[Type].ControlPointNameIdentifyingCharacters;

		public string ControlPointFileIdentifyingString => UserEventTypeMetadataPairs[Type].ControlPointFileIdentifyingString;

		public DiagnosticsUserEvent(UserEventType type, double time, GeoXYZDataPoint position)
		{
			Type = type;
			Time = time;
			Position = position;
		}

		public DiagnosticsUserEvent(UserEventType type, double time, XYZRPHPoint pose) : this(type, time, pose.XYZ)
		{
			Roll = pose.Roll;
			Pitch = pose.Pitch;
			Heading = pose.Heading;
		}

		/// <summary>
		/// The static and reference kinds share the diagnostics messages of UserEvent; the control
		/// point kinds are told apart by their own messages.
		/// </summary>
		public static Dictionary<UserEventType, UserEvent.UserEventMetadata> UserEventTypeMetadataPairs { get; } = new Dictionary<UserEventType, UserEvent.UserEventMetadata>()
		{
			{ UserEventType.Static, new UserEvent.UserEventMetadata("Start static scan", "US", "user-static") },
			{ UserEventType.Reference, new UserEvent.UserEventMetadata("Set reference point", "UR", "user-reference") },
			{ UserEventType.PointOfInterest, new UserEvent.UserEventMetadata("Set static image", "UI", "user-poi") },
			{ UserEventType.StaticControlPoint, new UserEvent.UserEventMetadata("Start static scan", "SC", "user-static-control") },
			{ UserEventType.ReferencePoint, new UserEvent.UserEventMetadata("Set reference point", "RP", "user-reference-point") },
			{ UserEventType.ControlPointManual, new UserEvent.UserEventMetadata("Set control point", "CP", "user-control-point") },
			{ UserEventType.Point, new UserEvent.UserEventMetadata("Set point", "UP", "user-point") },
			{ UserEventType.Waypoint, new UserEvent.UserEventMetadata("Set waypoint", "WP", "user-waypoint") },
		};
	}
}
