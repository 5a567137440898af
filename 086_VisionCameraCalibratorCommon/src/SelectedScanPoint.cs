/*
 * Holds a named scan point whose X, Y and Z stay null until SetXYZ assigns all three together.
 * Null coordinates are left out of the JSON, and set ones pass through DoubleJsonConverter with
 * argument 6. HasBeenSet requires all three values, and PointDisplay shows two-decimal coordinates
 * only in that case. Clone copies the name and coordinates into a new instance.
 */
using System;
using System.Collections.Generic;
using GarviTor.General.JsonUtilities;
using Newtonsoft.Json;

namespace Vision.CameraCalibrator.Common
{
   public class SelectedScanPoint
   {
      #region Public functions to set XYZ

      public void SetXYZ(double x, double y, double z)
      {
         X = x;
         Y = y;
         Z = z;
      }

      #endregion

      #region Static functions

      // - not serialized in json
      [JsonIgnore]
      public string PointDisplay => (HasBeenSet ? $"{Name}     X:{X:f2}   Y:{Y:f2}   Z:{Z:f2}" : Name);

      // - not serialized in json
      [JsonIgnore]
      public bool HasBeenSet => X.HasValue && Y.HasValue && Z.HasValue;

      /// <summary>
      /// The number comes from the count before the add, so a list of two points gets "Scan Point
      /// 3". Names can repeat if points were removed earlier. A null list throws instead of being
      /// ignored.
      /// </summary>
      public static void AddNewBlankPoint(IList<SelectedScanPoint> scanPoints)
      {
         if (scanPoints == null)
         {
            throw new ArgumentNullException(nameof(scanPoints));
         }

         scanPoints.Add(new SelectedScanPoint()
         {
            Name = "Scan Point " + (scanPoints.Count + 1)
         });
      }

      #endregion

      #region Properties

      // an optional name to identify the point
      [JsonProperty(PropertyName = "name")]
      public string Name { get; set; } = "";

      // XYZ (be careful as these values may represent different coordinate systems)
      [JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(DoubleJsonConverter), 6)]
      public double? X { get; private set; }

      [JsonProperty(PropertyName = "y", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(DoubleJsonConverter), 6)]
      public double? Y { get; private set; }

      [JsonProperty(PropertyName = "z", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(DoubleJsonConverter), 6)]
      public double? Z { get; private set; }

      #endregion

      #region Public functions

      public SelectedScanPoint Clone()
      {
         return new SelectedScanPoint()
         {
            Name = Name,
            X = X,
            Y = Y,
            Z = Z
         };
      }

      #endregion
   }
}
