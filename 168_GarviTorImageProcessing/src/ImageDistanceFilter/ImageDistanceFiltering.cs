/*
 * Picks a subset of camera images along a scanner trajectory so that kept images are spaced by
 * travelled distance, with one representative for each stationary stretch. ChooseImagesToProcess
 * loads the trajectory and matches a trajectory point to each image. When filtering is on, it
 * derives per-step distances and linear and angular speeds from consecutive matched points, then
 * walks those steps to decide which image positions to keep. Optional diagnostics supply static
 * periods that narrow the choice inside a stationary stretch, and optional image types force
 * non-vehicle images to be kept. The matched dictionary comes back trimmed to the chosen keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.DataFiles.DataFileUtilities;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Types;

namespace GarviTor.ImageProcessing.ImageDistanceFilter
{
    public class ImageDistanceFiltering
    {
        /// <summary>
        /// Only stores its arguments. orderedImageTypes, when given, is indexed by the same keys as
        /// orderedImageTimings, so it must follow the same order and cover every matched image.
        /// </summary>
        public ImageDistanceFiltering(double[] orderedImageTimings, ImageDistanceFilteringSettings filteringSettings, Action<string> progressUpdater = null, Action<string> warningReporter = null, ImageType[] orderedImageTypes = null)
        {
            m_OrderedImageTimings = orderedImageTimings;
            m_FilteringSettings = filteringSettings;
            m_ProgressUpdater = progressUpdater;
            m_WarningReporter = warningReporter;
            m_OrderedImageTypes = orderedImageTypes;
        }

        /// <summary>
        /// Runs the matching step only. UseAllImages makes DoFiltering false, so every image that
        /// got a trajectory point is returned and no diagnostics file is read.
        /// </summary>
        public static bool GetAllImageTrajectoryPoints(string trajectoryFile, double[] orderedImageTimings, ScannerType scannerType, int trajectoryIndexOffset, out Dictionary<int, RevoTrajectoryRPHPoint> indexedTrajectoryPointsAtImages, out string errorMessage)
        {
            ImageDistanceFilteringSettings settings = new ImageDistanceFilteringSettings
            {
                TrajectoryFileIn = trajectoryFile,
                ScannerType = scannerType,
                TrajectoryIndexOffset = trajectoryIndexOffset,
                UseAllImages = true
            };
            ImageDistanceFiltering filtering = new ImageDistanceFiltering(orderedImageTimings, settings);
            return filtering.ChooseImagesToProcess(out indexedTrajectoryPointsAtImages, out errorMessage);
        }

        /// <summary>
        /// Returns false with errorMessage set when the timings are empty, the trajectory cannot be
        /// read or matched, or the match is empty or diagnostics fail. Otherwise it returns true,
        /// and the dictionary holds every matched image, or only the selected ones when filtering.
        /// </summary>
        public bool ChooseImagesToProcess(out Dictionary<int, RevoTrajectoryRPHPoint> indexedTrajectoryPointsAtImages, out string errorMessage)
        {
            indexedTrajectoryPointsAtImages = null;

            if (m_OrderedImageTimings == null || m_OrderedImageTimings.Length == 0)
            {
                errorMessage = "No image info available to write to .gs-vision file.";
                return false;
            }

            if (!RevoTrajectoryRPHPoint.CreateFromFile(m_FilteringSettings.ScannerType, m_FilteringSettings.TrajectoryFileIn, out var trajectoryPoints, out errorMessage))
            {
                return false;
            }

            // Selected which trajectory nodes to place images on
            if (!TrajectoryMaths.GetMatchedRevoData(m_OrderedImageTimings, trajectoryPoints, m_FilteringSettings.TrajectoryIndexOffset,
                ref indexedTrajectoryPointsAtImages, ref errorMessage))
            {
                return false;
            }

            if (indexedTrajectoryPointsAtImages == null || indexedTrajectoryPointsAtImages.Count == 0)
            {
                errorMessage = "Could not get trajectory points at images.";
                return false;
            }

            // UseAllImages or a non-positive distance threshold stops here with every matched
            // image kept.
            if (!m_FilteringSettings.DoFiltering)
            {
                return true;
            }

            // Keys are image indices into m_OrderedImageTimings and m_OrderedImageTypes, and the
            // rest of the method works on positions in this array. Step i of the derived lists
            // runs from position i to position i + 1, hence the repeated x + 1.
            int[] indicesOnTrajectory = indexedTrajectoryPointsAtImages.Select(x => x.Key).ToArray();

            // With n matched images each output list has n - 1 entries, so the loop below visits
            // steps rather than images.
            CalculateImageSpeedsAndDistances(m_OrderedImageTimings, indicesOnTrajectory, indexedTrajectoryPointsAtImages.Select(x => x.Value).ToList(), out var imageDistancesTravelled, out var imageLinearSpeeds, out var imageRadiansTurned, out var imageAngularSpeeds);

            IList<GeoXYZDataPoint> diagnosticsPoints = null;
            if (!string.IsNullOrEmpty(m_FilteringSettings.DiagnosticsFileIn))
            {
                // This is the only call that assigns m_StaticPeriods, and if it fails the whole
                // selection is abandoned.
                if (!UserEventUtilities.DeriveStaticsFromUserEvents(m_FilteringSettings.TrajectoryFileIn, m_FilteringSettings.DiagnosticsFileIn,
                    out m_StaticPeriods, out diagnosticsPoints, out errorMessage, m_ProgressUpdater, m_WarningReporter))
                {
                    return false;
                }
            }
            else
            {
                m_WarningReporter?.Invoke("Cannot check for static periods during image filtering as the diagnostics file has not been found.");
            }

            // Positions of kept images. Position 0 is always kept, because no step ends on it.
            List<int> listOfIndicesOnImageBase = new List<int> { 0 };
            // Static periods are consumed in order. Only the period at this index is tested
            // against each stationary stretch, and the index advances only when the stretch has
            // images inside that period.
            int nextStaticPeriodIndex = 0;

            // Distance accumulated since the last kept image. Every branch that keeps an image
            // resets it.
            double distanceBetweenImages = 0;

            bool checkImageTypes = m_OrderedImageTypes != null && m_OrderedImageTypes.Length > 0;

            for (int trajectoryPointIndex = 0; trajectoryPointIndex < imageDistancesTravelled.Count; trajectoryPointIndex++)
            {
                // A step counts as stationary only when both speeds are below their thresholds. A
                // zero time difference gives an infinite or NaN speed, which never passes these
                // tests.
                if (imageLinearSpeeds[trajectoryPointIndex] < m_FilteringSettings.ImageLinearSpeedLowerThreshold &&
                    imageAngularSpeeds[trajectoryPointIndex] < m_FilteringSettings.ImageAngularSpeedLowerThreshold)
                {
                    // In this case we should get a stationary period of images and then select from the middle point by timing
                    // of the images in the stationary period as compared with the timings of the images in the stationary period
                    List<int> listOfIndicesOnDistancesInStationaryPeriod = new List<int> { trajectoryPointIndex++ };

                    // Finds all images while the vehicle is stationary
                    while (trajectoryPointIndex < imageDistancesTravelled.Count &&
                           (imageLinearSpeeds[trajectoryPointIndex] < m_FilteringSettings.ImageLinearSpeedLowerThreshold &&
                            imageAngularSpeeds[trajectoryPointIndex] < m_FilteringSettings.ImageAngularSpeedLowerThreshold))
                    {
                        listOfIndicesOnDistancesInStationaryPeriod.Add(trajectoryPointIndex++);
                    }

                    // Steps back so that the for loop's increment lands on the first
                    // non-stationary step instead of skipping it.
                    trajectoryPointIndex--; 
                    
                    bool haveKeptFirstStationaryPeriodImage = false;

                    if (checkImageTypes)
                    {   
                        // Keep all base images in stationary periods
                        List<int> indicesOfBaseImagesInStationaryPeriod = listOfIndicesOnDistancesInStationaryPeriod
                            .Where(x => m_OrderedImageTypes[indicesOnTrajectory[x + 1]] != ImageType.Vehicle).ToList();
                        
                        // Must keep the base images in the stationary period (for a given stationary period)
                        // If one doesn't have any images don't take any base images
                        if (indicesOfBaseImagesInStationaryPeriod.Count > 0)
                        {
                            haveKeptFirstStationaryPeriodImage = true;
                            // A step maps to the image at its end, hence x + 1.
                            listOfIndicesOnImageBase.AddRange(indicesOfBaseImagesInStationaryPeriod.Select(x => x + 1));
                        }

                        // Get stationary period just for vehicle images
                        listOfIndicesOnDistancesInStationaryPeriod = listOfIndicesOnDistancesInStationaryPeriod
                            .Where(x => m_OrderedImageTypes[indicesOnTrajectory[x + 1]] != ImageType.Base).ToList();
                        
                        if (listOfIndicesOnDistancesInStationaryPeriod.Count < 1)
                        {
                            // No vehicle images in this part of the stationary period, carry on with after this section
                            distanceBetweenImages = 0;
                            continue;
                        }
                    }

                    if (m_StaticPeriods != null && m_StaticPeriods.Count > 0 && nextStaticPeriodIndex < m_StaticPeriods.Count)
                    {     
                        // Keeps the candidates whose image time falls inside the current static
                        // period, inclusive at both ends.
                        var imagesForStaticPeriod = listOfIndicesOnDistancesInStationaryPeriod.Where(x => m_StaticPeriods[nextStaticPeriodIndex].StartTime <= m_OrderedImageTimings[indicesOnTrajectory[x + 1]] && m_OrderedImageTimings[indicesOnTrajectory[x + 1]] <= m_StaticPeriods[nextStaticPeriodIndex].EndTime).ToList();
                        
                        if (imagesForStaticPeriod != null && imagesForStaticPeriod.Count > 0)
                        {
                            // Images in the stationary period analysed also within the current static period we analyse
                            listOfIndicesOnDistancesInStationaryPeriod = imagesForStaticPeriod;
                            nextStaticPeriodIndex++;
                        }
                    }

                    // Drops duplicate images (warp effect in viewer on vehicle)
                    listOfIndicesOnDistancesInStationaryPeriod = listOfIndicesOnDistancesInStationaryPeriod.Distinct().ToList();
                    
                    // Rank the first v. the last ordered by linear speed, and by angular speed and average
                    // This will handle 'warp' in the vehicle and finding a good middle point when the angular and linear speeds
                    // dictate different points in a static period
                    List<int> orderLinearSpeed = listOfIndicesOnDistancesInStationaryPeriod.OrderBy(x => imageLinearSpeeds[x]).ToList();
                    List<int> orderAngularSpeed = listOfIndicesOnDistancesInStationaryPeriod.OrderBy(x => imageAngularSpeeds[x]).ToList();
                    
                    // Each candidate scores its rank by linear speed plus its rank by angular
                    // speed, and a lower score is slower. For candidates a, b, c with linear order
                    // b, a, c and angular order b, c, a, the scores are a 1+2=3, b 0+0=0 and c
                    // 2+1=3, so b wins.
                    List<int> combinedScore = new int[listOfIndicesOnDistancesInStationaryPeriod.Count].ToList();
                    for (int index = 0; index < listOfIndicesOnDistancesInStationaryPeriod.Count; index++)
                    {
                        // IndexOf maps a sorted candidate back to its slot in the unsorted list.
                        // The list is distinct, so each slot is found exactly once.
                        int linearIndex = listOfIndicesOnDistancesInStationaryPeriod.IndexOf(orderLinearSpeed[index]);
                        combinedScore[linearIndex] = combinedScore[linearIndex] + index;

                        int angularIndex = listOfIndicesOnDistancesInStationaryPeriod.IndexOf(orderAngularSpeed[index]);
                        combinedScore[angularIndex] = combinedScore[angularIndex] + index;
                    }

                    // Ties are broken below by the lowest angular speed, then by list order. For
                    // example, linear order a, b, c against angular order c, b, a gives every
                    // candidate 2.
                    int minScore = combinedScore.Min();
                    List<int> indicesWithSameScore = new List<int>();
                    for (int index = 0; index < combinedScore.Count; index++)
                    {
                        if (combinedScore[index] == minScore)
                        {
                            indicesWithSameScore.Add(listOfIndicesOnDistancesInStationaryPeriod[index]);
                        }
                    }

                    int indexOfMin = indicesWithSameScore[0];
                    double minAngularSpeed = imageAngularSpeeds[indexOfMin];
                    for (int index = 1; index < indicesWithSameScore.Count; index++)
                    {
                        if (imageAngularSpeeds[indicesWithSameScore[index]] < minAngularSpeed)
                        {
                            indexOfMin = indicesWithSameScore[index];
                            minAngularSpeed = imageAngularSpeeds[indicesWithSameScore[index]];
                        }
                    }

                    // Only need to add this image as all base ones are already added
                    if (!haveKeptFirstStationaryPeriodImage || m_OrderedImageTypes[indicesOnTrajectory[indexOfMin + 1]] == ImageType.Vehicle)
                    {
                        // Skipped only when base images of this stretch were kept and the pick is
                        // not a vehicle image. Without types the flag stays false, so the pick is
                        // always added.
                        listOfIndicesOnImageBase.Add(indexOfMin + 1);
                    }
                    // The stretch counts as a kept point, so distance restarts from zero.
                    distanceBetweenImages = 0;
                }
                else if (checkImageTypes && m_OrderedImageTypes[indicesOnTrajectory[trajectoryPointIndex + 1]] != ImageType.Vehicle)
                {
                    // A moving non-vehicle image is always kept and restarts the distance count.
                    listOfIndicesOnImageBase.Add(trajectoryPointIndex + 1);
                    distanceBetweenImages = 0;
                }
                else
                {
                    distanceBetweenImages += imageDistancesTravelled[trajectoryPointIndex];

                    if (distanceBetweenImages > m_FilteringSettings.DistanceBetweenImagesUpperThreshold)
                    {
                        // Past the threshold, this keeps whichever image lies nearer to it: the
                        // one before this step (undershoot) or the one after it (overshoot). With
                        // a threshold of 2, a count of 1.9 plus a step of 0.5 gives undershoot 0.1
                        // against overshoot 0.4, so position i is kept and the count restarts at
                        // 0.5. A count of 1.5 plus 0.6 gives 0.5 against 0.1, so i + 1 is kept and
                        // the count restarts at 0.
                        if (m_FilteringSettings.DistanceBetweenImagesUpperThreshold - (distanceBetweenImages - imageDistancesTravelled[trajectoryPointIndex]) <
                            distanceBetweenImages - m_FilteringSettings.DistanceBetweenImagesUpperThreshold)
                        {
                            // The strict time comparison stops position i being added again when
                            // it is already the last kept image. In that case the accumulated
                            // distance is left as it is.
                            if (m_OrderedImageTimings[indicesOnTrajectory[listOfIndicesOnImageBase.Last()]] < m_OrderedImageTimings[indicesOnTrajectory[trajectoryPointIndex]])
                            {
                                listOfIndicesOnImageBase.Add(trajectoryPointIndex);
                                distanceBetweenImages = imageDistancesTravelled[trajectoryPointIndex];
                            }

                            // A single step longer than the threshold also keeps the image at its
                            // end.
                            if (imageDistancesTravelled[trajectoryPointIndex] > m_FilteringSettings.DistanceBetweenImagesUpperThreshold)
                            {
                                listOfIndicesOnImageBase.Add(trajectoryPointIndex + 1);
                                distanceBetweenImages = 0;
                            }
                        }
                        else
                        {
                            listOfIndicesOnImageBase.Add(trajectoryPointIndex + 1);
                            distanceBetweenImages = 0;
                        }
                    }
                }
            }

            // Kept positions are deduplicated, sorted and turned back into image keys. The
            // dictionary keeps only the entries with those keys.
            var indicesOnOriginalBase =
                    listOfIndicesOnImageBase.Distinct().OrderBy(x => x).Select(x => indicesOnTrajectory[x]);
            indexedTrajectoryPointsAtImages = indexedTrajectoryPointsAtImages
                .Where(x => indicesOnOriginalBase.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);

            return true;
        }

        /// <summary>
        /// Entry i of each list describes the step from matched image i to i + 1: the straight-line
        /// XYZ distance, that distance over the time between the two images, the rotation angle
        /// between their orientations in radians, and that angle over the same time. Fewer than two
        /// points give empty lists.
        /// </summary>
        void CalculateImageSpeedsAndDistances(double[] imageTimings, int[] imageIndicesToUse, List<RevoTrajectoryRPHPoint> trajectoryPointsAtImages, out List<double> imageDistancesTravelled, out List<double> imageLinearSpeeds, out List<double> imageRadiansTurned, out List<double> imageAngularSpeeds)
        {
            imageDistancesTravelled = new List<double>();
            imageLinearSpeeds = new List<double>();

            imageRadiansTurned = new List<double>();
            imageAngularSpeeds = new List<double>();

            for (int imageIndex = 1; imageIndex < trajectoryPointsAtImages.Count; imageIndex++)
            {
                // Times are looked up through the dictionary keys, so they follow image order
                // rather than trajectory sampling.
                double imageTimeDifference = imageTimings[imageIndicesToUse[imageIndex]] - imageTimings[imageIndicesToUse[imageIndex - 1]];

                RevoTrajectoryRPHPoint currentPoint = trajectoryPointsAtImages[imageIndex];
                RevoTrajectoryRPHPoint previousPoint = trajectoryPointsAtImages[imageIndex - 1];

                imageDistancesTravelled.Add(Math.Sqrt(
                    Math.Pow(currentPoint.X - previousPoint.X, 2) +
                    Math.Pow(currentPoint.Y - previousPoint.Y, 2) +
                    Math.Pow(currentPoint.Z - previousPoint.Z, 2)));

                imageLinearSpeeds.Add(imageDistancesTravelled[imageIndex - 1] / imageTimeDifference);

                System.Numerics.Quaternion quaternionA = new System.Numerics.Quaternion((float)currentPoint.QX, (float)currentPoint.QY, (float)currentPoint.QZ, (float)currentPoint.QW);
                // Negating the vector part gives the conjugate of the previous orientation, which
                // for a unit quaternion is its inverse. The product is therefore the rotation
                // between the two images.
                System.Numerics.Quaternion quaternionB = new System.Numerics.Quaternion(-1 * (float)previousPoint.QX, -1 * (float)previousPoint.QY, -1 * (float)previousPoint.QZ, (float)previousPoint.QW);

                System.Numerics.Quaternion quaternionDifference = quaternionB * quaternionA;
                // The rotation angle is 2*atan2(|vector part|, |w|), given in radians.
                imageRadiansTurned.Add(Math.Abs(2 * Math.Atan2(Math.Sqrt(Math.Pow(quaternionDifference.X, 2) + Math.Pow(quaternionDifference.Y, 2) + Math.Pow(quaternionDifference.Z, 2)), Math.Abs(quaternionDifference.W))));

                imageAngularSpeeds.Add(imageRadiansTurned[imageIndex - 1] / imageTimeDifference);
            }
        }

        #region Private member variables

        /// <summary>
        /// Indexed by the matched keys. These times order kept images and are tested against static
        /// period bounds.
        /// </summary>
        readonly double[] m_OrderedImageTimings;
        /// <summary>
        /// Optional. A null or empty array turns off all type-based keeping.
        /// </summary>
        readonly ImageType[] m_OrderedImageTypes;

        readonly ImageDistanceFilteringSettings m_FilteringSettings;

        readonly Action<string> m_ProgressUpdater;
        readonly Action<string> m_WarningReporter;

        /// <summary>
        /// Only assigned by DeriveStaticsFromUserEvents inside ChooseImagesToProcess.
        /// </summary>
        IList<StaticPeriod> m_StaticPeriods;

        #endregion
    }
}
