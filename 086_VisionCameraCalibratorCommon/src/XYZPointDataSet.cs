using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GarviTor.General.JsonUtilities;
using GarviTor.Vision.BoresightCalibration.DataStructures;
using Newtonsoft.Json;

namespace Vision.CameraCalibrator.Common
{
   /// <summary>
   /// One calibration data set: a scan point plus the image points picked for it across images.
   /// </summary>
   public class XYZPointDataSet
   {
      #region Constructors

      /// <summary>
      /// Constructor
      /// </summary>
      public XYZPointDataSet()
      {
         // ScanPoint is created by its initializer before this runs, so it is never null here.
         ScanPoint.Name = "new point";
      }

      #endregion

      #region Cloning

      /// <summary>
      /// Image points are cloned one by one so edits to the clone's list or points do not reach the
      /// original.
      /// </summary>
      public XYZPointDataSet Clone()
      {
         var clone = new XYZPointDataSet()
         {
            ScanPoint = ScanPoint.Clone(),
            MasterImageFilePath = MasterImageFilePath,
            MasterImageSelectedPoint = MasterImageSelectedPoint
         };

         foreach (var imagePoint in ImagePoints)
         {
            clone.ImagePoints.Add(imagePoint.Clone());
         }

         return clone;
      }

      #endregion

      #region General Functions

      /// <summary>
      /// Returns true if there are sufficient points to calibrate (ignore points with null distance)
      /// </summary>
      public static bool HasSufficientPoints(ObservableCollection<SelectedImagePoint> imagePoints)
      {
         // Counts only points with a distance, so at least 5 must have had one computed.
         return imagePoints.Count(x => x.Distance != null) >= s_MinimumPointsForCalibration;
      }

      #endregion

      #region Properties

      // the file path for selecting image and scan points for this data set
      [JsonProperty(PropertyName = "masterImageFilePath")]
      public string MasterImageFilePath { get; set; }

      // the master image selected point
      [JsonProperty(PropertyName = "masterImageSelectedPoint", NullValueHandling = NullValueHandling.Ignore)]
      public Point? MasterImageSelectedPoint
      {
         get { return m_MasterImageSelectedPoint; }
         set
         {
            if (value == null)
            {
               m_MasterImageSelectedPoint = null;
               return;
            }

            // round to 4 decimal places for storage in project
            m_MasterImageSelectedPoint = new Point(Math.Round(value.Value.X, 4), Math.Round(value.Value.Y, 4));
         }
      }

      // the xyz scan point for this data set
      [JsonProperty(PropertyName = "scanPoint", NullValueHandling = NullValueHandling.Ignore)]
      public SelectedScanPoint ScanPoint { get; set; } = new SelectedScanPoint();

      // the image points for this data set
      [JsonProperty(PropertyName = "imagePoints", NullValueHandling = NullValueHandling.Ignore)]
      public ObservableCollection<SelectedImagePoint> ImagePoints { get; set; } = new ObservableCollection<SelectedImagePoint>();

      // not serialized in json
      [JsonIgnore]
      public bool HasDataForCalibration
      {
         // Stricter than the filter in CalibrateDataSet, which accepts a set with a single usable
         // image point.
         get
         {
            // if there is no scan point set, or there are not enough image points set then reject 
            if (ScanPoint == null || !ScanPoint.HasBeenSet || ImagePoints == null || !HasSufficientPoints(ImagePoints))
            {
               return false;
            }

            return true;
         }
      }
      #endregion

      #region Constants

      private const int s_MinimumPointsForCalibration = 5;

      #endregion

      #region Private members

      private Point? m_MasterImageSelectedPoint;

      #endregion

   }
}
