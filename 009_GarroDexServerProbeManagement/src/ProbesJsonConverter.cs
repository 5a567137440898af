/*
 * Turns a JSON array into a List<Probe> whose items are the concrete probe classes. Each element's
 * integer "type" picks the class. The class is built from constructor values read from the same
 * element: "name", plus "serialNumber" for most types, plus "model" for laser line probes. The
 * serializer then populates the remaining properties from that element.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarroDex.Server.ProbeManagement
{
  internal class ProbesJsonConverter : JsonConverter
  {
    /// <summary>
    /// Returning false makes Json.NET write probe lists without this converter, so WriteJson is not
    /// reached through normal serialization.
    /// </summary>
    public override bool CanWrite => false;

    public override bool CanRead => true;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      throw new InvalidOperationException("This class is not intended to be used for serialization.");
    }
    
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
      JsonSerializer serializer)
    {
      var probes = new List<Probe>();

      // The whole array is loaded in one go, and a single element with an unrecognized type
      // throws, so no list is returned at all.
      foreach (var token in JArray.Load(reader))
      {
        // Create the appropriate probe type
        var type = (ProbeType) token["type"].Value<int>();
        Probe probe;

        switch (type)
        {
          case ProbeType.HardProbe:
            probe = new HardProbe(token["name"].Value<string>());
            break;
          case ProbeType.IntelligentProbe:
            probe = new IntelligentProbe(token["name"].Value<string>(), token["serialNumber"].Value<string>());
            break;
          case ProbeType.CustomProbe:
            probe = new CustomProbe(token["name"].Value<string>(), token["serialNumber"].Value<string>());
            break;
          case ProbeType.TouchProbe:
            probe = new TouchProbe(token["name"].Value<string>(), token["serialNumber"].Value<string>());
            break;
          case ProbeType.SensorProbe:
            probe = new SensorProbe(token["name"].Value<string>(), token["serialNumber"].Value<string>());
            break;
          case ProbeType.SmrProbe:
            probe = new SmrProbe(token["name"].Value<string>(), token["serialNumber"].Value<string>());
            break;
          case ProbeType.LaserLineProbe:
            probe = new LaserLineProbe(token["name"].Value<string>(), token["serialNumber"].Value<string>(),
              (LaserLineProbeModel) token["model"].Value<int>());
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        // Populate runs after construction, so the constructor values come first and any other
        // property present in the token then overwrites the instance defaults.
        serializer.Populate(token.CreateReader(), probe);
        probes.Add(probe);
      }

      return probes;
    }

    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(List<Probe>);
    }
  }
}
