using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.Hardware.Mounts;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Types;

namespace GarviTor.DataFiles.DataFileUtilities
{
    public static class GsRefFileUtilities
    {
        /// <summary>
        /// Checks whether a gs-ref file has points that use mount information for transformation
        /// </summary>
        /// <param name="gsRefFilePath">The path to the gs-ref file</param>
        /// <param name="suitableForMountChange">Whether the gs-ref file has any points that use mount information</param>
        /// <param name="scannerType">The scanner type the gs-ref file was extracted for</param>
        /// <param name="errorMessage">Description of failure reason</param>
        /// <returns>Whether the check could be carried out successfully</returns>
        public static bool CheckMountChangeSuitability(string gsRefFilePath, out bool suitableForMountChange, out ScannerType scannerType, out string errorMessage)
        {
            suitableForMountChange = false;
            // This default is returned whenever no point uses mount details or MountDetails is
            // absent. It carries no meaning unless suitableForMountChange is true.
            scannerType = ScannerType.Rainbow;

            var gsRefJsonFile = new GsRefJsonFile(gsRefFilePath);
            if (!gsRefJsonFile.Read(out errorMessage)) return false;

            if (gsRefJsonFile.FileContents.ReferencePoints == null || !HasAnyPointsUsingMountDetails(gsRefJsonFile.FileContents.ReferencePoints))
                return true;
            suitableForMountChange = true;

            if (gsRefJsonFile.FileContents.MountDetails != null)
                scannerType = gsRefJsonFile.FileContents.MountDetails.ScannerType;

            errorMessage = "";
            return true;
        }

        public static bool HasAnyPointsUsingMountDetails(List<GsRefReferencePoint> points)
        {
            // Null entries are skipped. Passing a null list throws, so callers check for null
            // first.
            return points.Where(x => x != null && x.UsesMountDetails).Count() > 0;
        }

        /// <summary>
        /// Re-transforms stored trajectory data into new trajectory data using a different mount configuration
        /// </summary>
        /// <param name="originalFileContents">Original file contents</param>
        /// <param name="mountDetails">New mount details</param>
        /// <param name="newFileContents">New file contents with different mount details and transformed reference point data</param>
        /// <param name="errorMessage">Description of failure reason</param>
        /// <returns>Whether the transformation completed successfully</returns>
        public static bool ApplyNewMountDetails(GsRefFileContents originalFileContents, MountDetails mountDetails, out GsRefFileContents newFileContents, out string errorMessage)
        {
            errorMessage = string.Empty;
            newFileContents = null;

            if (originalFileContents == null)
            {
                errorMessage = "No data in the original gs-ref file.";
                return false;
            }

            // A fresh container that takes the new mount and shares the GlobalTransform reference.
            // Points are filled in below.
            newFileContents = new GsRefFileContents(originalFileContents.Metadata == null ? "" : originalFileContents.Metadata.Name)
            {
                MountDetails = mountDetails,
                GlobalTransform = originalFileContents.GlobalTransform
            };

            var originalPoints = originalFileContents.ReferencePoints;
            if (originalPoints == null) return true;

            if (!HasAnyPointsUsingMountDetails(originalPoints))
            {
                // The list instance is shared, not copied, so later edits to either contents
                // object affect both.
                newFileContents.ReferencePoints = originalPoints;
                return true;
            }

            var numPoints = originalPoints.Count;
            var originalReferencePointsToKeep = new List<GsRefReferencePoint>(numPoints);
            if (!TrajectoryMaths.GetLeverArmsAndApplier(mountDetails, out var leverArms, out var leverArmsApplier, out errorMessage)) return false;
            for (var i = 0; i < numPoints; i++)
            {
                var originalPoint = originalPoints[i];
                // Null entries and points that do not depend on the mount are carried over
                // unchanged, so the order and count match the original.
                if (originalPoint == null || !originalPoint.UsesMountDetails)
                {
                    originalReferencePointsToKeep.Add(originalPoint);
                    continue;
                }

                var newPoint = new GsRefReferencePoint
                {
                    PointType = originalPoint.PointType,
                    Name = originalPoint.Name,
                    TrajectoryPointData = originalPoint.TrajectoryPointData,
                };

                // The reference position is rebuilt from the stored trajectory pose with the new
                // lever arms. The first failure aborts the whole conversion and leaves
                // newFileContents half-filled.
                if (!leverArmsApplier(originalPoint.TrajectoryPointData.XYZRPH, leverArms, out var newPosition, out errorMessage)) return false;

                newPoint.ReferencePointData = new PoseWithOrder(newPosition, true, PoseWithOrder.RPHOrder.Standard);
                originalReferencePointsToKeep.Add(newPoint);
            }

            newFileContents.ReferencePoints = originalReferencePointsToKeep;

            return true;
        }
    }
}
