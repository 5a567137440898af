/*
 * JSON model of one reference point. Its type is stored as the enum member's name, and the
 * trajectory or reference pose data is left out of the JSON when it is null.
 */
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.PointClouds;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GarviTor.DataFiles.Files
{
	public class GsRefReferencePoint
	{
		[JsonProperty(PropertyName = "referencePointType")]
		[JsonConverter(typeof(StringEnumConverter))]
		public ReferencePointType PointType { get; set; }

		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

		[JsonProperty(PropertyName = "trajectoryPointData", NullValueHandling = NullValueHandling.Ignore)]
		public PoseWithOrderAndTime TrajectoryPointData { get; set; }

		[JsonProperty(PropertyName = "referencePointData", NullValueHandling = NullValueHandling.Ignore)]
		public PoseWithOrder ReferencePointData { get; set; }

		[JsonIgnore]
		public bool UsesMountDetails => PointTypeUsesMountDetails(PointType);

		/// <summary>
		/// Only Point0 and StationaryPeriod use mount details; UsesMountDetails forwards here and
		/// is kept out of the JSON.
		/// </summary>
		public static bool PointTypeUsesMountDetails(ReferencePointType pointType) => pointType == ReferencePointType.Point0 || pointType == ReferencePointType.StationaryPeriod;
	}
}
