/*
 * Holds computed volumes as a JSON document: one overall Volumes entry plus a list of per-boundary
 * Volumes. Each Volumes entry can carry an optional floor-volume breakdown. Json.NET matches
 * constructor parameters to JSON keys by name, ignoring case, so the "volumes" key feeds the
 * volumes parameter. Serialize and Deserialize round-trip the whole tree.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UtilitiesLib.JSON
{
    [JsonObject(MemberSerialization.OptIn)]
    public class VolumesJSONTemplate : IJsonWriter
    {
        [JsonProperty("volumes")]
        public Volumes Volume { get; }

        [JsonProperty("boundaries")]
        public List<BoundaryVolumes> Boundaries { get; }

        [JsonConstructor]
        public VolumesJSONTemplate(Volumes volumes)
        {
            Volume = volumes;
            Boundaries = new List<BoundaryVolumes>();
        }

        /// <summary>
        /// The Boundaries list has no setter, so both this method and deserialization add to the
        /// list created in the constructor.
        /// </summary>
        public void Add(BoundaryVolumes boundary)
        {
            Boundaries.Add(boundary);
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static VolumesJSONTemplate Deserialize(string volumes)
        {
            return JsonConvert.DeserializeObject<VolumesJSONTemplate>(volumes);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BoundaryVolumes
    {
        [JsonProperty("name")]
        public string Name { get; }

        [JsonProperty("volumes")]
        public Volumes Volume { get; set; }

        [JsonConstructor]
        public BoundaryVolumes(string name, Volumes volumes)
        {
            Name = name;
            Volume = volumes;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Volumes
    {
        [JsonProperty("modelVolume")]
        public double ModelVolume { get; }

        /// <summary>
        /// The private setter still takes part in deserialization because the property carries
        /// JsonProperty. Until SetFloorVolume runs, it stays null and is written as a null
        /// "floorvolumes" value.
        /// </summary>
        [JsonProperty("floorvolumes")]
        public FloorVolume FloorVolume { get; private set; }

        [JsonConstructor]
        public Volumes(double modelVolume)
        {
            ModelVolume = modelVolume;
            FloorVolume = null;
        }

        public void SetFloorVolume(FloorVolume floorVolume)
        {
            FloorVolume = floorVolume;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class FloorVolume
    {
        [JsonProperty("floorzelevation")]
        public double FloorZElevation { get; }

        [JsonProperty("cut")]
        public double Cut { get; }

        [JsonProperty("materialbelowfloor")]
        public double MaterialBelowFloor { get; }

        [JsonProperty("fill")]
        public double Fill { get; }

        [JsonProperty("maxheightabovefloor")]
        public double MaxHeightAboveFloor { get; }

        [JsonProperty("minheightbelowfloor")]
        public double MinHeightBelowFloor { get; }

        /// <summary>
        /// Each parameter maps to its key ignoring case, for example floorZElevation to
        /// "floorzelevation". A key missing from the JSON gives that parameter its default of 0.
        /// </summary>
        [JsonConstructor]
        public FloorVolume(double floorZElevation, double cut, double materialBelowFloor, double fill, double maxHeightAboveFloor, double minHeightBelowFloor)
        {
            FloorZElevation = floorZElevation;
            Cut = cut;
            MaterialBelowFloor = materialBelowFloor;
            Fill = fill;
            MaxHeightAboveFloor = maxHeightAboveFloor;
            MinHeightBelowFloor = minHeightBelowFloor;
        }
    }
}
