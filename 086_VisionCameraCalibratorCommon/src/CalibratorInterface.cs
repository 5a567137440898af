/*
 * Converts user-picked point data sets into the boresight calibrator's input and runs a
 * calibration. A data set counts only if its scan point has all three coordinates and it has at
 * least one image point that has both X and Y and a file name that maps to an image index. Sets
 * left with no camera points are dropped. At least MinimumDataSetsForCalibration surviving sets
 * are needed before a BoresightCalibrator is built and Calibrate runs with the pre-calibration
 * offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Vision.BoresightCalibration;
using GarviTor.Utilities.Collections;
using GarviTor.Vision.BoresightCalibration.DataStructures;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;

namespace Vision.CameraCalibrator.Common
{
   public static class CalibratorInterface
   {
      #region Construction and Destruction

      static CalibratorInterface()
      {
         MinimumDataSetsForCalibration = 4;
      }

      #endregion

      #region Public functions to calibrate

      public static bool CalibrateDataSet(IEnumerable<XYZPointDataSet> xyzDataSets, string poseFilePath, ImagePose preCalOffset, out BoresightCalibrator calibrator, out string errorMessage)
      {
         calibrator = null;
         var xyzData = new List<XYZDataSet>(xyzDataSets.Count());
         foreach (var dataSet in xyzDataSets)
         {
            // only process the data set if it has a scan point set, and at least one image point
            if (!dataSet.ScanPoint.HasBeenSet || dataSet.ImagePoints.IsNullOrEmpty())
            {
               continue;
            }

            var data = new XYZDataSet(dataSet.ScanPoint.X.Value, dataSet.ScanPoint.Y.Value, dataSet.ScanPoint.Z.Value);
            foreach (var imagePoint in dataSet.ImagePoints)
            {
               if (!imagePoint.X.HasValue || !imagePoint.Y.HasValue)
               {
                  continue;
               }
               int imageIndex = 0;
               // Image points whose file name yields no image index are skipped silently rather
               // than failing the whole calibration.
               if (!BoresightCalibrator.GetImageIndex(imagePoint.FileName, out imageIndex))
               {
                  continue;
               }
               data.AddCameraPoint(imageIndex, imagePoint.X.Value, imagePoint.Y.Value);
            }

            // Add data set only if there is at least one camera point
            if (data.CameraAndScanPoints.Count > 0)
            {
               xyzData.Add(data);
            }
         }

         // Example: five data sets, two of which have no usable image points, leave three, which
         // is below four, so this fails and calibrator stays null.
         if (xyzData.Count < MinimumDataSetsForCalibration)
         {
            errorMessage = $"Need at least {MinimumDataSetsForCalibration} data sets with valid points to calibrate.";
            return false;
         }

         // The calibrator goes out even when Calibrate fails. It stays null only when too few data
         // sets survive.
         calibrator = new BoresightCalibrator(xyzData, poseFilePath, null);
         if (!calibrator.Calibrate(preCalOffset, out errorMessage))
         {
            errorMessage = "Calibration fail: " + errorMessage;
            return false;
         }

         errorMessage = "";
         return true;
      }

      #endregion

      #region Properties

      public static int MinimumDataSetsForCalibration { get; }

      #endregion
   }
}
