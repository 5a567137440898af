/*
 * Represents an event with a type, a time and a position. It supplies three identifying strings
 * for each type from a static lookup table. The three string properties look up the table by Type
 * on every call, so they reflect any later change to the shared dictionary. ControlPoint has the
 * same value as Static, so a ControlPoint event resolves to the Static entry, and every named enum
 * value has a row. Casting an undefined number to the enum would make these lookups throw
 * KeyNotFoundException.
 */
using GarviTor.Spatial;
using System.Collections.Generic;

namespace GarviTor.Spatial.DataStructures
{
  public class UserEvent
  {
    public struct UserEventMetadata
    {
      public string DignosticsMessageIdentifyingString { get; }
      public string ControlPointNameIdentifyingCharacters { get; }
      public string ControlPointFileIdentifyingString { get; }

      public UserEventMetadata(string dignosticsMessageIdentifyingString, string controlPointNameIdentifyingCharacters, string controlPointFileIdentifyingString)
      {
        DignosticsMessageIdentifyingString = dignosticsMessageIdentifyingString;
        ControlPointNameIdentifyingCharacters = controlPointNameIdentifyingCharacters;
        ControlPointFileIdentifyingString = controlPointFileIdentifyingString;
      }
    }

    public enum UserEventType { Static, Reference, PointOfInterest, ControlPoint = Static }

    public UserEventType Type { get; }

    public double Time { get; }

    public GeoXYZDataPoint Position { get; }

    public string DignosticsMessageIdentifyingString => UserEventTypeMetadataPairs[Type].DignosticsMessageIdentifyingString;

    public string ControlPointNameIdentifyingCharacters => UserEventTypeMetadataPairs[Type].ControlPointNameIdentifyingCharacters;

    public string ControlPointFileIdentifyingString => UserEventTypeMetadataPairs[Type].ControlPointFileIdentifyingString;

    public UserEvent(UserEventType type, double time, GeoXYZDataPoint position)
    {
      Type = type;
      Time = time;
      Position = position;
    }
    public static Dictionary<UserEventType, UserEventMetadata> UserEventTypeMetadataPairs { get; } = new Dictionary<UserEventType, UserEventMetadata>()
    {
      {UserEventType.Static, new UserEventMetadata("Start static scan", "US", "user-static")},
      {UserEventType.Reference, new UserEventMetadata("Set reference point", "UR", "user-reference")},
      {UserEventType.PointOfInterest, new UserEventMetadata("Set static image", "UI", "user-poi")}
    };
  }
}
