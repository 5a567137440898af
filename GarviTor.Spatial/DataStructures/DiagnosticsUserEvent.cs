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
		/// <summary>
		/// The two kinds of user event in the diagnostics log: the start of a static scan and a
		/// point the user marks (a control point taken by hand). Static, ControlPointManual, Point
		/// and Waypoint are other names callers use for them.
		/// </summary>
		public enum UserEventType
		{
			StaticControlPoint,
			ReferencePoint,
			Static = StaticControlPoint,
			ControlPointManual = ReferencePoint,
			Point = ReferencePoint,
			Waypoint = ReferencePoint,
		}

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
		/// The diagnostics messages and names are those of UserEvent's static and reference kinds.
		/// </summary>
		public static Dictionary<UserEventType, UserEvent.UserEventMetadata> UserEventTypeMetadataPairs { get; } = new Dictionary<UserEventType, UserEvent.UserEventMetadata>()
		{
			{ UserEventType.StaticControlPoint, UserEvent.UserEventTypeMetadataPairs[UserEvent.UserEventType.Static] },
			{ UserEventType.ReferencePoint, UserEvent.UserEventTypeMetadataPairs[UserEvent.UserEventType.Reference] },
		};
	}
}
