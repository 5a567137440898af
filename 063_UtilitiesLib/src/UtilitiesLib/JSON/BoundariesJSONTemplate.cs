/*
 * Holds named 2D and 3D boundaries as a JSON document for Json.NET. Opt-in serialization means
 * only members marked with JsonProperty are written or read, under the lower-case keys given. Each
 * constructor creates the lists empty, and Add and AddPoint fill them. The list properties have no
 * setters, so deserialization adds items into the existing lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UtilitiesLib.JSON
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BoundariesJSONTemplate : IJsonWriter
    {
        [JsonProperty("boundary2d")]
        public List<Boundary2D> Boundary2D { get; }

        [JsonProperty("boundary3d")]
        public List<Boundary3D> Boundary3D { get; }

        [JsonConstructor]
        public BoundariesJSONTemplate()
        {
            Boundary2D = new List<Boundary2D>();
            Boundary3D = new List<Boundary3D>();
        }

        public void Add(Boundary2D boundary)
        {
            Boundary2D.Add(boundary);
        }

        public void Add(Boundary3D boundary)
        {
            Boundary3D.Add(boundary);
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns whatever Json.NET builds from the text. The boundary2d and boundary3d arrays are
        /// appended to the lists made by the parameterless constructor.
        /// </summary>
        public static BoundariesJSONTemplate Deserialize(string boundaries)
        {
            return JsonConvert.DeserializeObject<BoundariesJSONTemplate>(boundaries);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Boundary2D
    {
        [JsonProperty("name")]
        public string Name { get; }

        [JsonProperty("maxz")]
        public double MaxZ { get; set; }

        [JsonProperty("minz")]
        public double MinZ { get; set; }

        [JsonProperty("outside")]
        public bool Outside { get; set; }

        [JsonProperty("points")]
        public List<BoundaryPoint2D> Points { get; }

        public Boundary2D(string name)
        {
            Name = name;
            Points = new List<BoundaryPoint2D>();
        }

        /// <summary>
        /// Json.NET matches these parameters to the "name" and "points" keys by name, then sets
        /// maxz, minz and outside through their setters. The points list is copied, so a missing
        /// "points" key reaches List's constructor as null and throws.
        /// </summary>
        [JsonConstructor]
        public Boundary2D(string name, List<BoundaryPoint2D> points)
        {
            Name = name;
            Points = new List<BoundaryPoint2D>(points);
        }

        public void AddPoint(double x, double y)
        {
            Points.Add(new BoundaryPoint2D(x, y));
        }

        public void AddPoint(BoundaryPoint2D point)
        {
            Points.Add(point);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Boundary3D
    {
        [JsonProperty("name")]
        public string Name { get; }

        [JsonProperty("points")]
        public List<BoundaryPoint3D> Points { get; }

        public Boundary3D(string name)
        {
            Name = name;
            Points = new List<BoundaryPoint3D>();
        }

        [JsonConstructor]
        public Boundary3D(string name, List<BoundaryPoint3D> points)
        {
            Name = name;
            Points = new List<BoundaryPoint3D>(points);
        }

        public void AddPoint(double x, double y, double z)
        {
            Points.Add(new BoundaryPoint3D(x, y, z));
        }

        public void AddPoint(BoundaryPoint3D point)
        {
            Points.Add(point);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BoundaryPoint2D
    {
        [JsonProperty("x")]
        public double X { get; }

        [JsonProperty("y")]
        public double Y { get; }

        public BoundaryPoint2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BoundaryPoint3D
    {
        [JsonProperty("x")]
        public double X { get; }

        [JsonProperty("y")]
        public double Y { get; }

        [JsonProperty("z")]
        public double Z { get; }

        public BoundaryPoint3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
