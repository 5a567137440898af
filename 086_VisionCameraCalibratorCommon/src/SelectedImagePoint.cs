using System.IO;
using System.Windows;
using GarviTor.General.JsonUtilities;
using GarviTor.Vision.BoresightCalibration;
using Newtonsoft.Json;

namespace Vision.CameraCalibrator.Common
{
   /// <summary>
   /// A 2D point picked in one image, with its distance to the paired scan point when that can be
   /// computed.
   /// </summary>
   public class SelectedImagePoint
   {
      #region Construction and destruction

      /// <summary>
      /// Constructor
      /// </summary>
      private SelectedImagePoint()
      {
      }

      /// <summary>
      /// FileName drops folder and extension, so it must match what the calibrator uses to find the
      /// image.
      /// </summary>
      public SelectedImagePoint(string filePath, BoresightCalibrator calibrator)
      {
         FilePath = filePath;
         FileName = Path.GetFileNameWithoutExtension(filePath);
         Calibrator = calibrator;
      }

      public SelectedImagePoint(string filePath, Point selectedPoint, BoresightCalibrator calibrator, SelectedScanPoint scanPoint) : this(filePath, calibrator)
      {
         SetSelectedPoint(selectedPoint, scanPoint);
      }

      /// <summary>
      /// Shares the same calibrator instance with the original rather than copying it.
      /// </summary>
      public SelectedImagePoint Clone()
      {
         return new SelectedImagePoint()
         {
            FilePath = FilePath,
            FileName = FileName,
            X = X,
            Y = Y,
            Distance = Distance,
            Calibrator = Calibrator
         };
      }

      #endregion

      #region Public functions

      public void SetSelectedPoint(Point selectedPoint, SelectedScanPoint scanPoint)
      {
         X = selectedPoint.X;
         Y = selectedPoint.Y;
         SetDistance(scanPoint);
      }

      /// <summary>
      /// Leaves Distance unchanged when no calibrator, no set scan point, no XY, or when the
      /// calibrator reports failure.
      /// </summary>
      public void SetDistance(SelectedScanPoint scanPoint)
      {
         if (Calibrator == null || scanPoint == null || !scanPoint.HasBeenSet)
         {
            return;
         }

         // if there is no associated XY value with this image point, then return since we can't calcualte distance
         if (X == null || Y == null)
         {
            return;
         }

         double distanceFromImageAndScan;
         string compareMessage;
         // The compare message is discarded; only a successful result updates Distance.
         if (Calibrator.GetDistanceBetweenImageAndScanPoint(X.Value, Y.Value, FileName, scanPoint.X.Value, scanPoint.Y.Value,
                                                            scanPoint.Z.Value, out distanceFromImageAndScan, out compareMessage))
         {
            Distance = distanceFromImageAndScan;
         }

      }

      #endregion

      #region Properties

      // full path to the image associated with this point
      [JsonProperty(PropertyName = "filePath")]
      public string FilePath { get; private set; }

      // filename without path or extension
      [JsonProperty(PropertyName = "fileName")]
      public string FileName { get; private set; }

      // selected image point (XY of point in image, in pixels where origin is top left is 0,0)
      [JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(DoubleJsonConverter), 4)]
      public double? X { get; private set; }

      [JsonProperty(PropertyName = "y", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(DoubleJsonConverter), 4)]
      public double? Y { get; private set; }

      [JsonProperty(PropertyName = "distance", NullValueHandling = NullValueHandling.Ignore), JsonConverter(typeof(DoubleJsonConverter), 4)]
      public double? Distance { get; private set; }

      /// <summary>
      /// Distance cannot be computed until this is true.
      /// </summary>
      [JsonIgnore]
      public bool HasXYSet => X != null && Y != null;

      // the calibrator used to compute the distance between the image and scan point
      [JsonIgnore]
      public BoresightCalibrator Calibrator { get; set; }

      #endregion
   }
}
