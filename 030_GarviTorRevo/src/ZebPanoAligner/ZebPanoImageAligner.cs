/*
 * Matches each image in a folder to a point on a scanner trajectory, then writes each matched
 * position, smoothed heading, timestamp and optional floor name to an XML file. Align drives the
 * run: it reads and sorts the image times, checks and loads the trajectory, closes the largest
 * time gap in it, and then picks trajectory points. Time-synched cameras are matched by nearest
 * timestamp; other cameras are matched by fitting the image times onto stationary sections found
 * from a smoothed planar speed. A second path splits the images at their largest gap across two
 * trajectories and writes two numbered files. GetImageTimes must run before WriteXMLFile, because
 * in folder mode it sets the image folder that the XML writer uses. Steps report failure through a
 * false return and an error message, which Align passes straight back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Globalization;
using YamlDotNet.Core;
using YamlDotNet.Serialization;

using MathNet.Numerics;

using GarviTor.General.Extensions;
using GarviTor.Utilities.FileHandling;
using GarviTor.Maths;
using GarviTor.Maths.DataProcessing;
using GarviTor.Revo.DataProcessing;

namespace GarviTor.Revo.ZebPanoAligner
{
    /// <summary>
    /// Holds the inputs for one alignment run. The folder constructor finds images, trajectory and
    /// floor data inside one folder; the other constructors take explicit paths.
    /// </summary>
    public class ZebPanoImageAligner
    {
        #region Constants

        private const char s_TrajSeparator = ' ';
        private const int s_MeanWindowSize = 2;
        /// <summary>
        /// Trajectory sampling rate. CalculateVelocity multiplies the distance per sample by it to
        /// get metres per second, and AlignImageTimes multiplies seconds by it to count samples.
        /// </summary>
        private const int s_SampleRateHz = 100;
        private const int s_MaximumPermittedTrajectoryFiles = 1;
        /// <summary>
        /// Matches 1 / s_SampleRateHz, so each search step in AlignImageTimes moves the image times
        /// by exactly one trajectory sample.
        /// </summary>
        private const double s_SecondsBetweenSamples = 0.01;
        /// <summary>
        /// Moving-mean width in samples, used for both speeds and headings; at 100 Hz, 200 samples
        /// span two seconds.
        /// </summary>
        private const int s_WindowWidth = 200;
        /// <summary>
        /// Speed at or below which a static section may begin. GetStaticLocations also waits for
        /// the speed to reach this value once before it looks for any section.
        /// </summary>
        private const double s_InitialStaticVelocityThreshold = 0.2; // metres per second
        /// <summary>
        /// GetStaticLocations raises the entry threshold by this step, while the threshold stays at
        /// or below the maximum, until it finds enough sections.
        /// </summary>
        private const double s_StaticVelocityThresholdIncrement = 0.1; // metres per second
        private const double s_MaxStaticVelocityThreshold = 0.4; // metres per second
        /// <summary>
        /// How far the speed must rise above the lowest speed in a section to end it; a valley that
        /// bottoms out at 0.05 m/s ends once the speed exceeds 0.30 m/s.
        /// </summary>
        private const double s_MinPeakProminence = 0.25; // metres per second
        /// <summary>
        /// Gap between consecutive trajectory times that counts as a skip; at 100 Hz the normal gap
        /// is 10 ms, so this is five samples.
        /// </summary>
        private static readonly TimeSpan s_MinTimeSkipThreshold = TimeSpan.FromMilliseconds(50);

        #endregion

        #region Fields

        private readonly string m_AllDataFolder;
        private readonly IList<string> m_TrajectoryFilePaths;
        /// <summary>
        /// Not readonly: in folder mode GetImageTimes replaces it with the one image-only subfolder
        /// it finds, and WriteXMLFile later passes it to the XML writer.
        /// </summary>
        private string m_ImageFolder;
        private readonly string m_FloorFilePath;
        private readonly ZebPanoInfo.CameraType m_CameraType;
        private readonly bool m_UseFloorPlan;
        private readonly string m_OutputFolder;
        /// <summary>
        /// Stays null unless the six-argument constructor is used; it is passed straight to
        /// ZebPanoXML.WriteXML together with the folder and the suffix.
        /// </summary>
        private readonly string m_OutputFile;

        #endregion

        /// <summary>
        /// The mode depends on which constructor ran, since only the folder constructor sets
        /// m_AllDataFolder. A null folder passed to that constructor therefore selects the
        /// explicit-path mode.
        /// </summary>
        private bool AllDataFolderUsed => m_AllDataFolder != null;

        /// <summary>
        /// Folder mode: during Align, the trajectory file, the image folder and (when useFloorPlan
        /// is set) the floor data are all found inside folder, and the output is written back to
        /// that folder.
        /// </summary>
        public ZebPanoImageAligner(string folder, bool useFloorPlan, ZebPanoInfo.CameraType cameraType)
        {
            m_AllDataFolder = folder;
            m_CameraType = cameraType;
            m_UseFloorPlan = useFloorPlan;
        }

        /// <summary>
        /// Explicit mode: the floor plan is used only when a floor file path is given. An empty
        /// output folder makes WriteXMLFile fall back to the first trajectory file's directory.
        /// </summary>
        public ZebPanoImageAligner (IList<string> trajectoryFiles, string imageFolder, string floorFilePath, ZebPanoInfo.CameraType cameraType, string outputFolder)
        {
            m_TrajectoryFilePaths = trajectoryFiles;
            m_ImageFolder = imageFolder;
            m_FloorFilePath = floorFilePath;
            m_UseFloorPlan = !String.IsNullOrEmpty(floorFilePath);
            m_CameraType = cameraType;
            m_OutputFolder = outputFolder;
        }

        public ZebPanoImageAligner(string trajectoryFile, string imageFolder, string floorFilePath, ZebPanoInfo.CameraType cameraType, string outputFolder) :
            this(new List<string> {trajectoryFile}, imageFolder, floorFilePath, cameraType, outputFolder)
        {
        }

        /// <summary>
        /// Same as the five-argument constructor, plus an output file name for the XML writer.
        /// </summary>
        public ZebPanoImageAligner(string trajectoryFile, string imageFolder, string floorFilePath, ZebPanoInfo.CameraType cameraType, string outputFolder, string outputFilePath) :
            this(trajectoryFile, imageFolder, floorFilePath, cameraType, outputFolder)
        {
            m_OutputFile = outputFilePath;
        }

        /// <summary>
        /// Runs the steps in a fixed order and stops at the first failure with its message: image
        /// times, trajectory files, optional floor data, then trajectory processing and writing.
        /// </summary>
        public bool Align (out string errorMessage)
        {
            errorMessage = "";

            if (!GetImageTimes(out var allImageTimes, out errorMessage))
            {
                return false;
            }

            if (!GetValidRevoFiles(out var trajectoryFiles, out errorMessage))
            {
                return false;
            }

            // Stays null when floor plans are off, which ProcessATrajectory treats as no floor
            // lookup.
            FloorPlanHandler floorInformation = null;
            if (m_UseFloorPlan && !GetFloorInformation(out floorInformation, out errorMessage))
            {
                return false;
            }

            if (trajectoryFiles.Count == 1)
            {
                if (!GetRevoData(trajectoryFiles[0], out var trajectory, out errorMessage))
                {
                    return false;
                }

                if (!ProcessATrajectory(trajectory, allImageTimes, floorInformation, out var trajectoryPointsOfImages, out var imageFloorNames,
                    out var smoothedHeadings, out errorMessage))
                {
                    return false;
                }

                // Written with an empty suffix; the two-trajectory path uses 1 and 2 instead.
                return WriteXMLFile(trajectoryPointsOfImages, smoothedHeadings, allImageTimes, imageFloorNames, "", out errorMessage);
            }
            else
            {
                return ProcessMultipleTrajectories(trajectoryFiles, allImageTimes, floorInformation, out errorMessage);
            }
        }

        /// <summary>
        /// Loads every trajectory, their durations and the gaps between consecutive images, then
        /// hands exactly two trajectories to ProcessTwoTrajectories. A single image or any other
        /// trajectory count is an error.
        /// </summary>
        private bool ProcessMultipleTrajectories(IList<string> trajectoryFiles, IList<ImageWithTimeStamp> allImageTimes, FloorPlanHandler floorInformation, out string errorMessage)
        {
            if (!GetRevoData(trajectoryFiles, out var allTrajectories, out errorMessage))
            {
                return false;
            }

            IList<double> trajectoryDurations = default;
            if (!RevoTrajectoryPoint.GetTrajectoryDurations(allTrajectories, ref trajectoryDurations, ref errorMessage))
            {
                return false;
            }

            if (!GetTimesBetweenImages(allImageTimes, out var timesBetweenImages, out errorMessage))
            {
                return false;
            }

            if (allImageTimes.Count == 1)
            {
                errorMessage = $"Only 1 image found - cannot continue processing.";
                return false;
            }

            if (allTrajectories.Count == 2)
            {
                return ProcessTwoTrajectories(allTrajectories, allImageTimes, floorInformation, trajectoryDurations, timesBetweenImages, out errorMessage);
            }
            else
            {
                errorMessage = $"Cannot process {allTrajectories.Count} trajectory files.";
                return false;
            }
        }

        /// <summary>
        /// Splits the sorted images at the largest gap between them. Each half goes to a trajectory
        /// whose duration in seconds covers that half's span, trying the files in their given order
        /// first and then swapped.
        /// </summary>
        private bool ProcessTwoTrajectories(IList<IList<RevoTrajectoryPoint>> allTrajectories, IList<ImageWithTimeStamp> allImageTimes, FloorPlanHandler floorInformation,
            IList<double> trajectoryDurations, IList<double> timesBetweenImages, out string errorMessage)
        {
            errorMessage = "";

            var orderedTimes = timesBetweenImages.OrderByDescending(x => x).ToList();
            int chunkOfOrderedTimes = 0;

            for (int i = 0; i < 2; i++)
            {
                // IndexOf finds the first gap equal to the largest. For images at 0, 10, 20, 120
                // and 130 s the gaps are 10, 10, 100 and 10, so indexInTimes is 2: imageTimes1
                // holds the first three images and imageTimes2 the last two.
                int indexInTimes = timesBetweenImages.IndexOf(orderedTimes[chunkOfOrderedTimes]);
                var imageTimes1 = allImageTimes.Take(indexInTimes + 1).ToList();
                var imageTimes2 = allImageTimes.Skip(indexInTimes + 1).ToList();
                // Each half's span leaves out the splitting gap; in that example totalTimes1 is 10
                // + 10 = 20 s and totalTimes2 is 10 s.
                double totalTimes1 = timesBetweenImages.Take(indexInTimes).Sum();
                double totalTimes2 = timesBetweenImages.Skip(indexInTimes + 1).Sum();

                IList<RevoTrajectoryPoint> trajectory1 = null;
                IList<RevoTrajectoryPoint> trajectory2 = null;
                if (totalTimes1 <= trajectoryDurations[0] && totalTimes2 <= trajectoryDurations[1])
                {
                    trajectory1 = allTrajectories[0];
                    trajectory2 = allTrajectories[1];
                }
                else if (totalTimes1 <= trajectoryDurations[1] && totalTimes2 <= trajectoryDurations[0])
                {
                    trajectory1 = allTrajectories[1];
                    trajectory2 = allTrajectories[0];
                }
                else
                {
                    // Neither assignment fits both halves, so this split is not used.
                    continue;
                }

                // Both halves must process before anything is written; the files are then written
                // with suffixes 1 and 2, the first half's file first.
                if (ProcessATrajectory(trajectory1, imageTimes1, floorInformation, out var trajectoryPointsOfImages1, out var imageFloorNames1, out var smoothedHeadings1, out errorMessage) &&
                    ProcessATrajectory(trajectory2, imageTimes2, floorInformation, out var trajectoryPointsOfImages2, out var imageFloorNames2, out var smoothedHeadings2, out errorMessage))
                {
                    if (!WriteXMLFile(trajectoryPointsOfImages1, smoothedHeadings1, imageTimes1, imageFloorNames1, "1", out errorMessage))
                    {
                        return false;
                    }

                    if (!WriteXMLFile(trajectoryPointsOfImages2, smoothedHeadings2, imageTimes2, imageFloorNames2, "2", out errorMessage))
                    {
                        return false;
                    }

                    return true;
                }
            }

            errorMessage = "Could not process multiple trajectories with image set.";
            return false;
        }

        /// <summary>
        /// Picks one trajectory point per image and smooths the headings for the whole trajectory.
        /// Time-synched cameras are matched by timestamp; other cameras are matched by fitting the
        /// image times to stationary sections.
        /// </summary>
        private bool ProcessATrajectory(IList<RevoTrajectoryPoint> revoTrajectory, IList<ImageWithTimeStamp> imageTimes, FloorPlanHandler floorInformation,
            out IList<RevoTrajectoryPoint> trajectoryPointsOfImages, out IList<string> imageFloorNames, out IList<double> smoothedHeadings, out string errorMessage)
        {
            trajectoryPointsOfImages = null;
            imageFloorNames = null;
            smoothedHeadings = null;
            errorMessage = "";

            // With fewer than two points there is no movement to measure, so processing stops
            // here.
            if (revoTrajectory == null || revoTrajectory.Count < 2)
            {
                errorMessage = "Insufficient trajectory points to process.";
                return false;
            }

            // Headings are smoothed for every trajectory point, not only the chosen ones, because
            // WriteXMLFile looks each chosen point up by its Index.
            SmoothHeadings(revoTrajectory, out smoothedHeadings);

            if (m_CameraType == ZebPanoInfo.CameraType.TimeSynched)
            {
                // Image times are converted to Unix seconds so they can be compared with the
                // trajectory's numeric TimeStamp values.
                if (!FindImageTimesInTrajectory(revoTrajectory, imageTimes.Select(x => x.TimeStamp.ToUnixSeconds()),
                    out trajectoryPointsOfImages, out errorMessage))
                {
                    return false;
                }

                // Images outside the trajectory's time span are dropped, so this list can be
                // shorter than the image set, but it must not be empty.
                if (trajectoryPointsOfImages == null || trajectoryPointsOfImages.Count < 1)
                {
                    errorMessage = "No images within trajectory.";
                    return false;
                }
            }
            else
            {
                CalculateVelocity(revoTrajectory, out var velocities);

                // Aligning several images needs at least two stationary sections, so
                // GetStaticLocations keeps widening its threshold until it finds two.
                int minStaticsToFind = imageTimes.Count > 1 ? 2 : 1;
                // The boolean result is not used here; the section count checks below decide
                // whether to continue.
                GetStaticLocations(revoTrajectory, velocities, minStaticsToFind, out var staticLocations, out int indexOfWidestStatic);

                if (staticLocations == null || staticLocations.Count < 1)
                {
                    errorMessage = "No stationary points found in the trajectory.";
                    return false;
                }

                if (staticLocations.Count == 1 && imageTimes.Count > 1)
                {
                    errorMessage = "Only 1 static location found in trajectory for multiple images.";
                    return false;
                }

                // A single image is placed at the widest stationary section, the one with the most
                // samples.
                if (imageTimes.Count == 1)
                {
                    trajectoryPointsOfImages = new List<RevoTrajectoryPoint>{staticLocations[indexOfWidestStatic]};
                }
                else
                {
                    // AlignImageTimes can throw, for example when fewer trajectory points match
                    // the shifted image times than there are images; the exception becomes the
                    // error message.
                    try
                    {
                        trajectoryPointsOfImages = AlignImageTimes(revoTrajectory, staticLocations, imageTimes.Select(x => x.TimeStamp));
                    }
                    catch (Exception ex)
                    {
                        errorMessage = $"Error aligning images: {ex.Message}";
                        return false;
                    }
                }

                // Null means the image span is longer than the trajectory. A count mismatch would
                // break the index pairing of images and points in WriteXMLFile.
                if (trajectoryPointsOfImages == null || trajectoryPointsOfImages.Count != imageTimes.Count)
                {
                    errorMessage = $"Could not align images.";
                    return false;
                }
            }

            // Floor names are looked up only when floor data was loaded; otherwise imageFloorNames
            // stays null and the XML items get no cluster.
            if (floorInformation != null && !FindImageFloors(trajectoryPointsOfImages, floorInformation, out imageFloorNames, out errorMessage))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one XML item per chosen trajectory point and writes them with ZebPanoXML. Any
        /// exception, such as an out-of-range heading or floor-name index, becomes a false return
        /// with its message.
        /// </summary>
        private bool WriteXMLFile (IList<RevoTrajectoryPoint> trajectoryPointsOfImages, IList<double> smoothedHeadings, IList<ImageWithTimeStamp> imageTimes,
            IList<string> imageFloorNames, string fileNameSuffix, out string errorMessage)
        {
            errorMessage = "";

            try
            {
                // Four decimal places. InvariantCulture keeps the decimal separator a dot on any
                // locale, so the space-separated translation values stay unambiguous.
                var transformFormat = $"0.0000";

                var xmlDataItems = trajectoryPointsOfImages.Select((point, index) =>
                {
                    var xmlItem = new ImageXMLData
                    {
                        Translation = $"{point.X.ToString(transformFormat, CultureInfo.InvariantCulture)}" + " "
                            + $"{point.Y.ToString(transformFormat, CultureInfo.InvariantCulture)}" + " "
                            + $"{point.Z.ToString(transformFormat, CultureInfo.InvariantCulture)}" + " ",
                        Rotation = $"{smoothedHeadings[point.Index].ToString(transformFormat, CultureInfo.InvariantCulture)}",
                        Timestamp = point.TimeStamp.ToString("0.000000", CultureInfo.InvariantCulture),
                        // Synchronised images may be skipped during matching, so they are paired by time.
                        Path = m_CameraType == ZebPanoInfo.CameraType.TimeSynched
                            ? imageTimes.OrderBy(x => Math.Abs(x.TimeStamp.ToUnixSeconds() - point.TimeStamp)).First().FilePath
                            : imageTimes[index].FilePath,
                    };

                    // Floor names line up by position with trajectoryPointsOfImages, because
                    // FindImageFloors builds them in the same order.
                    if (imageFloorNames != null)
                    {
                        xmlItem.Cluster = imageFloorNames[index];
                    }

                    return xmlItem;
                }).ToList();

                var zpImageData = new ZebPanoXML(xmlDataItems, "Rico0", "Rico TSV5");

                // In folder mode the export goes to the data folder. Otherwise it goes to the
                // given output folder, or to the first trajectory file's directory when none was
                // given.
                string exportFolder = null;
                if (AllDataFolderUsed)
                {
                    exportFolder = m_AllDataFolder;
                }
                else
                {
                    if (String.IsNullOrEmpty(m_OutputFolder))
                    {
                        exportFolder = Path.GetDirectoryName(m_TrajectoryFilePaths[0]);
                    }
                    else
                    {
                        exportFolder = m_OutputFolder;
                    }

                    // CreateDirectory does nothing when the folder already exists.
                    Directory.CreateDirectory(exportFolder);
                }

                zpImageData.WriteXML(m_OutputFile, exportFolder, m_ImageFolder, fileNameSuffix);
            }
            catch (Exception ex)
            {
                errorMessage = $"Error writing XML file: {ex.Message}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the time shift that best lays the image times onto stationary moments. It first
        /// lines up the last image with the trajectory end, then slides the images earlier one
        /// sample at a time. Each shift is scored by summing, over the images, the distance in
        /// milliseconds to the nearest stationary point. The best shift, in samples, is then
        /// subtracted from the indices of the trajectory points matched at the starting alignment.
        /// </summary>
        private static List<RevoTrajectoryPoint> AlignImageTimes (IList<RevoTrajectoryPoint> trajectory, IList<RevoTrajectoryPoint> stationaryPoints, IEnumerable<DateTime> imageTimes)
        {
            var startTrajTime = trajectory.Min(x=>x.Time);
            var endTrajTime = trajectory.Max(x => x.Time);
            var lastImageTime = imageTimes.Max();
            // If the trajectory ends 400 s before the last image was taken, every image time is
            // moved 400 s earlier, so the last image sits on the trajectory end.
            TimeSpan currentTimeOffset = lastImageTime - endTrajTime;
            var offsetImageTimes = imageTimes.Select(x => x - currentTimeOffset).ToList();

            // Keeps the trajectory points whose time exactly equals a shifted image time after
            // conversion with ToTimeSpan. The next step reduces repeated times to their first
            // point, giving one start point per image when every image matches.
            var imageIndicesInTrajectory = trajectory.Where(trajPoint => offsetImageTimes.Select(imageTime => imageTime.ToTimeSpan()).Contains(trajPoint.Time.ToTimeSpan())).ToList();
            var lastImageIndices = imageIndicesInTrajectory.Select(trajPoint => trajPoint.Time.ToTimeSpan()).Distinct()
                .Select(time => imageIndicesInTrajectory.Where(trajPoint => (time == trajPoint.Time.ToTimeSpan())).First()).ToList();

            // The gap between the earliest shifted image and the trajectory start limits how far
            // the images can slide back.
            var timeBetweenImagesAndTrajectoryStart = offsetImageTimes.Min() - startTrajTime; // in seconds

            // Check that trajectory is longer than duration of observation session
            int startIndexInTrajectory = (int)(timeBetweenImagesAndTrajectoryStart.TotalSeconds * s_SampleRateHz);
            // One step per 0.01 s sample, so a 500 s gap gives 50000 candidate shifts. A negative
            // value means the images span more time than the trajectory, and the caller treats
            // null as a failed alignment.
            if (startIndexInTrajectory < 0)
            {
                return null;
            }

            var numberOfStationaries = stationaryPoints.Count();
            var countOfImages = imageTimes.Count();
            // Rows are stationary points and columns are images; every cell is refilled on each
            // step.
            var distancesBetweenStationariesAndTimes = new double[numberOfStationaries, countOfImages];
            var stepTime = TimeSpan.FromSeconds(s_SecondsBetweenSamples);

            // Loop over all trajectory times
            double minimumErrorSum = Double.MaxValue;
            int indexOfMinimumErrorSum = -1;
            // trajIndex counts shifts, not trajectory positions: at step k the images sit k
            // samples earlier than the end-aligned start.
            for (var trajIndex = 0; trajIndex < startIndexInTrajectory; trajIndex++)
            {
                // Recomputed from the original image times with the running total offset, rather
                // than shifted in place.
                offsetImageTimes = imageTimes.Select(x => x - currentTimeOffset).ToList();
                
                // Create a vector of distances in times between image observed times and current trajectory times
                for (var stationaryNo = 0; stationaryNo < numberOfStationaries; stationaryNo++)
                {
                    for (int imageNo = 0; imageNo < countOfImages; imageNo++)
                    {
                        distancesBetweenStationariesAndTimes[stationaryNo, imageNo] = Math.Abs((stationaryPoints[stationaryNo].Time - offsetImageTimes[imageNo]).TotalMilliseconds);
                    }
                }
                
                // The offset grows after the matrix is filled, so the score computed below still
                // belongs to shift trajIndex.
                currentTimeOffset = currentTimeOffset.Add(stepTime); // Increment time offset between observation sample and trajectory sample

                // With two images whose nearest stationary points are 30 ms and 50 ms away,
                // errorSum is 80.
                var errorSum = Enumerable.Range(0, countOfImages).Select(col => Enumerable.Range(0, numberOfStationaries).Select(row => distancesBetweenStationariesAndTimes[row, col]).Min()).Sum();
                // For each image observation time, find the minimum error between itself and the observed time of each trajectory point and
                //  then sum these minimums. If this sum is the lowest so far, remember it and the index of the current trajectory point.
                if (errorSum < minimumErrorSum)
                {
                    minimumErrorSum = errorSum;
                    indexOfMinimumErrorSum = trajIndex;
                }
            }

            // Copy and re-index the trajectory points.
            return Enumerable.Range(0, countOfImages).Select(x => lastImageIndices[x].Index - indexOfMinimumErrorSum).
                Select(x => trajectory[x]).ToList();
        }

        /// <summary>
        /// Checks a sorted list of DateTimes to identify if there is a gap that is much larger than the other time spans.
        /// e.g. maybe the scanner was turned on for a test run and then shutdown for a break, but otherwise continuously used.
        /// </summary>
        /// <param name="times">A sorted list of DateTimes to be checked for a gap.</param>
        /// <param name="timeSkipLength">The size of the gap.</param>
        /// <param name="timeSkipIndex">The index of the time in the <paramref name="times"/> list immediately before the gap.</param>
        /// <returns>True if the list of DateTimes is found to contain a gap. If so, the size of the gap and the index of the earliest
        /// time immediately before the gap are also provided in <paramref name="timeSkipLength"/> and <paramref name="timeSkipIndex"/>
        /// respectively. If no gap is found, false is returned and the <paramref name="timeSkipLength"/> and <paramref name="timeSkipIndex"/>
        /// variables are set such that they are out of range.</returns>
        private static bool FindTimeSkip(IList<DateTime> times, out TimeSpan timeSkipLength, out int timeSkipIndex)
        {
            var timeDiffs = times.Diff().ToList();

            // Any gap over 50 ms triggers a skip, but the reported skip is the largest gap, not
            // necessarily the first; a 30 s pause in 100 Hz data yields a 30 s skip.
            if (timeDiffs.Any(x => x > s_MinTimeSkipThreshold))
            {
                timeSkipLength = timeDiffs.Max();
                // The +1 turns a position in the differences list into the position in times where
                // GetRevoData starts moving points back by the gap.
                timeSkipIndex = timeDiffs.IndexOf(timeSkipLength) + 1;
                return true;
            }
            else
            {
                // MinValue and -1 are out of range, so a caller cannot mistake them for a real
                // skip.
                timeSkipLength = TimeSpan.MinValue;
                timeSkipIndex = -1;
                return false;
            }
        }

        /// <summary>
        /// Locates sections in the trajectory where the velocity is low for a significant period of time (<see cref="s_InitialStaticVelocityThreshold"/>).
        /// If this results in less than the desired minimum number of static sections being identified, the threshold is increased and the sections identified
        /// again. Once the minimum number of static sections is identified, the location and index of the widest/longest (i.e. largest number of samples) static
        /// section is output in addition to the list of sections.
        /// </summary>
        /// <param name="trajectory"></param>
        /// <param name="staticLocations"></param>
        /// <param name="indexOfWidestStatic"></param>
        /// <returns></returns>
        private static bool GetStaticLocations(IList<RevoTrajectoryPoint> trajectory, double[] velocities, int minimumNumberOfStaticsToFind,
            out IList<RevoTrajectoryPoint> staticLocations, out int indexOfWidestStatic)
        {
            // Each pass rescans the whole trajectory into a fresh list. Passes stop at the first
            // threshold that yields enough sections; if none does, the last pass's sections stay
            // in the out parameters.
            double staticVelocityThreshold = s_InitialStaticVelocityThreshold;

            do
            {
                staticLocations = new List<RevoTrajectoryPoint>();
                indexOfWidestStatic = -1;

                bool recordingStaticLocation = false;
                bool finishedFirstRun = false;
                RevoTrajectoryPoint currentStaticLocation = null;
                int currentSampleOfStatic = 0;
                int indexOfMaxStaticSamples = -1;
                double minimumValleyDepth = s_MinPeakProminence;
                int velocityIndex = 0;
                double smallestValleyVelocity = 0;

                foreach(var trajectoryPoint in trajectory)
                {
                    // velocities must have an entry for each trajectory point, in the same order,
                    // because it is indexed in step with the foreach.
                    var velocity = velocities[velocityIndex++];

                    if (!finishedFirstRun)
                    {
                        // don't start identifying stationary periods until the velocity exceeds the threshold the first time
                        if (velocity < s_InitialStaticVelocityThreshold)
                        {
                            continue;
                        }
                        else
                        {
                            finishedFirstRun = true;
                        }
                    }

                    // The first sample at or below the current threshold starts a section and
                    // becomes its provisional location.
                    if (!recordingStaticLocation)
                    {
                        if (velocity <= staticVelocityThreshold)
                        {
                            recordingStaticLocation = true;
                            currentStaticLocation = trajectoryPoint;
                            smallestValleyVelocity = velocity;
                            // The section ends once the speed exceeds its lowest value by
                            // s_MinPeakProminence; entering at 0.15 m/s sets the exit level to
                            // 0.40 m/s.
                            minimumValleyDepth = smallestValleyVelocity + s_MinPeakProminence;
                            currentSampleOfStatic = 0;
                        }
                    }
                    else
                    {
                        // Counts the samples since entry, including the sample that ends the
                        // section, as the section's width.
                        currentSampleOfStatic++;
                        
                        if(velocity > minimumValleyDepth)
                        {
                            // The comparison is strictly greater, so among equally wide sections
                            // the earliest stays the widest; the first section always beats the
                            // initial -1.
                            if(currentSampleOfStatic > indexOfMaxStaticSamples)
                            {
                                indexOfMaxStaticSamples = currentSampleOfStatic;
                                indexOfWidestStatic = staticLocations.Count;
                            }
                            // Only closed sections are added; a section still open when the
                            // trajectory ends is discarded.
                            staticLocations.Add(currentStaticLocation);
                            currentStaticLocation = null;
                            recordingStaticLocation = false;
                        }
                        else if(velocity < smallestValleyVelocity)
                        {
                            // A slower point inside the section becomes its location and lowers
                            // the exit level with it, so the stored point is the slowest sample of
                            // the valley.
                            currentStaticLocation = trajectoryPoint;
                            smallestValleyVelocity = velocity;
                            minimumValleyDepth = smallestValleyVelocity + s_MinPeakProminence;
                        }
                    }
                }

                if (staticLocations.Count >= minimumNumberOfStaticsToFind)
                {
                    return true;
                }

                // Only the entry threshold grows; sections still end by the prominence rule.
                staticVelocityThreshold += s_StaticVelocityThresholdIncrement;
            }
            while (staticVelocityThreshold <= s_MaxStaticVelocityThreshold);

            return false;
        }

        /// <summary>
        /// Creates a collection of DateTimes when each image was taken.
        /// </summary>
        /// <param name="imageTimes"></param>
        /// <param name="errorMessage"></param>
        /// <returns>True - if all were successfully processed.</returns>
        private bool GetImageTimes(out IList<ImageWithTimeStamp> imageTimes, out string errorMessage)
        {
            imageTimes = null;
            errorMessage = "";

            // In folder mode exactly one subfolder holding only image files must exist, and it
            // becomes m_ImageFolder for the rest of the run.
            if (AllDataFolderUsed)
            {
                var imageFolders = GetImageOnlyFolders(m_AllDataFolder);

                if (imageFolders == null || imageFolders.Count < 1)
                {
                    errorMessage = "No image folders found.";
                    return false;
                }

                if (imageFolders.Count > 1)
                {
                    errorMessage = string.Format("Multiple image folders found - only 1 can be present in project folder.");
                    return false;
                }

                m_ImageFolder = imageFolders[0];
            }
            else
            {
                if (String.IsNullOrEmpty(m_ImageFolder))
                {
                    errorMessage = "No image folder specified.";
                    return false;
                }

                if (!Directory.Exists(m_ImageFolder))
                {
                    errorMessage = "Specified image folder does not exist.";
                    return false;
                }
            }

            string[] imageFilePaths = null;
            try
            {
                // Any exception while listing the files is reported as no files found.
                imageFilePaths = Directory.GetFiles(m_ImageFolder);
            }
            catch
            {
                errorMessage = "Image files not found in image folder.";
                return false;
            }

            if (imageFilePaths.Length == 0)
            {
                errorMessage = "No image files found in image folder.";
                return false;
            }

            imageTimes = new List<ImageWithTimeStamp>();

            // Each camera type has its own timestamp source: EXIF data for ordinary cameras, and
            // file names for thermal and time-synched cameras.
            ImageTimeFunc<string, DateTime> DateTimeValueFunc = GetImageFileTakenDateTime;
            switch (m_CameraType)
            {
                case ZebPanoInfo.CameraType.FlirThermal:
                    DateTimeValueFunc = GetImageTimeFromFlirFileName;
                    break;
                case ZebPanoInfo.CameraType.TimeSynched:
                    DateTimeValueFunc = GetImageTimeFromTimeSynchedImage;
                    break;
                default:
                    DateTimeValueFunc = GetImageFileTakenDateTime;
                    break;
            }

            foreach (var filePath in imageFilePaths)
            {
                // Determine if time can be extracted from EXIF or filename; ignore image if it can't
                if (DateTimeValueFunc(filePath, out DateTime timeTaken) && !imageTimes.Any(x=> x.TimeStamp == timeTaken))
                {
                    // A file whose time equals one already kept is skipped. These timestamps carry
                    // whole seconds, so of two shots taken in the same second only the one listed
                    // first is kept.
                    imageTimes.Add(new ImageWithTimeStamp { FilePath = filePath, TimeStamp = timeTaken});
                }
            }

            // Files without a usable time are ignored silently, so a folder of unreadable files
            // fails only here.
            if (imageTimes.Count() < 1)
            {
                imageTimes = null;
                errorMessage = "Image times could not be determined.";
                return false;
            }

            // Order the image times
            imageTimes = imageTimes.OrderBy(x => x.TimeStamp).ToList();

            return true;
        }

        /// <summary>
        /// Looks at immediate subfolders only, leaving the image-only check to FolderUtilities; a
        /// missing folder gives an empty list, not null.
        /// </summary>
        private static IList<string> GetImageOnlyFolders (string folder)
        {
            var imageOnlyFolders = new List<string>();

            if (!String.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                imageOnlyFolders = Directory.GetDirectories(folder).Where(x => FolderUtilities.FolderContainsOnlyImageFiles(x)).ToList();
            }

            return imageOnlyFolders;
        }

        /// <summary>
        /// A delegate with an out parameter, which Func cannot express, so the three timestamp
        /// readers can be swapped by camera type.
        /// </summary>
        private delegate bool ImageTimeFunc<T1, T2> (T1 input, out T2 output);

        /// <summary>
        /// Attempts to retrieve date and time properties were used to take an image using EXIF data. For use with normal cameras.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="timeTaken"></param>
        /// <returns>Whether or not the time and date of the image could be extracted.</returns>
        private static bool GetImageFileTakenDateTime (string filePath, out DateTime timeTaken)
        {
            timeTaken = DateTime.MinValue;
            try
            {
                // The using block disposes the Bitmap even when reading or parsing throws, and any
                // failure returns false.
                using (Image image = new Bitmap(filePath))
                {
                    // GetPropertyItem throws when the image lacks this property, and the catch
                    // turns that into false.
                    string timeTakenEXIF = System.Text.Encoding.UTF8.GetString(image.GetPropertyItem(36867).Value).Trim();
                    Regex regex = new Regex(":");
                    // Only the first two colons change, so the date part of YYYY:MM:DD HH:MM:SS
                    // becomes YYYY-MM-DD for DateTime.Parse while the time keeps its colons.
                    timeTakenEXIF = regex.Replace(timeTakenEXIF, "-", 2);
                    timeTaken = DateTime.Parse(timeTakenEXIF);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to retrieve the date and time of an image by parsing its filename. For use with FLIR cameras.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="timeTaken"></param>
        /// <returns></returns>
        private static bool GetImageTimeFromFlirFileName (string filePath, out DateTime timeTaken)
        {
            timeTaken = DateTime.MinValue;
            try
            {
                string filename = Path.GetFileNameWithoutExtension(filePath);
                // The last T splits the date from the time, so a T earlier in a name prefix does
                // not interfere.
                int timeSpecifier = filename.LastIndexOf('T');
                if (timeSpecifier > 0)
                {
                    string dateFormat = "yyyyMMdd";
                    string timeFormat = "HHmmss";
                    // Needs at least eight characters before the T and exactly six after it, as in
                    // a name ending in yyyyMMddTHHmmss.
                    if (timeSpecifier >= dateFormat.Length && filename.Length - timeSpecifier - 1 == timeFormat.Length)
                    {
                        // Removing the T shifts the time digits left, so the substring that starts
                        // eight characters before the T's old position is the 14-character
                        // yyyyMMddHHmmss text; any prefix before the date is dropped.
                        if (DateTime.TryParseExact(filename.Remove(timeSpecifier, 1).Substring(timeSpecifier - dateFormat.Length),
                            dateFormat + timeFormat, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out timeTaken))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            // Reached on a name of the wrong shape, a parse failure or any exception.
            return false;
        }

        /// <summary>
        /// The whole file name, with nothing before or after, must be a timestamp in the form
        /// yyyy-MM-dd_HH-mm-ss.
        /// </summary>
        public static bool GetImageTimeFromTimeSynchedImage(string filePath, out DateTime timeTaken)
        {
            timeTaken = DateTime.MinValue;
            try
            {
                var filename = Path.GetFileNameWithoutExtension(filePath);
                var timeFormat = "yyyy-MM-dd_HH-mm-ss";
                // The length check rejects names with extra text before TryParseExact runs.
                if (filename.Length == timeFormat.Length)
                {
                    if (DateTime.TryParseExact(filename, timeFormat, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out timeTaken))
                    {
                        return true;
                    }
                }

            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Creates a collection of TimeSpans when each image was taken relative to the previous image time.
        /// </summary>
        /// <param name="imageTimes"></param>
        /// <param name="timesBetweenImages"></param>
        /// <param name="errorMessage"></param>
        /// <returns>True - if all were successfully processed.</returns>
        private bool GetTimesBetweenImages(IList<ImageWithTimeStamp> imageTimes, out IList<double> timesBetweenImages, out string errorMessage)
        {
            timesBetweenImages = null;
            errorMessage = "";

            if (imageTimes == null)
            {
                errorMessage = "No image times identified.";
                return false;  
            }

            // One image has no gaps, so an empty list is returned as success.
            if (imageTimes.Count == 1)
            {
                timesBetweenImages = new List<double>(0);
                return true;
            }

            var imageDateTimes = imageTimes.Select(x => x.TimeStamp);
            // Pairs each time with the next, so n sorted images give n-1 gaps in seconds, where
            // gap k lies between images k and k+1.
            timesBetweenImages = imageDateTimes.Zip(imageDateTimes.Skip(1), (i, iPlus1) => (iPlus1 - i).TotalSeconds).ToList();

            return true;
        }

        /// <param name="trajectoryFiles"></param>
        /// <param name="errorMessage"></param>
        /// <returns>True - if all were successfully processed.</returns>
        private bool GetValidRevoFiles(out IList<string> trajectoryFiles, out string errorMessage)
        {
            trajectoryFiles = null;
            errorMessage = "";

            // Folder mode lists candidates already filtered for validity; explicit mode takes the
            // given paths as they are and checks them below.
            if (AllDataFolderUsed)
            {
                trajectoryFiles = IdentifyTrajectoryFiles(m_AllDataFolder);
            }
            else
            {
                trajectoryFiles = m_TrajectoryFilePaths;
            }

            if (trajectoryFiles == null || trajectoryFiles.Count < 1)
            {
                errorMessage = "No trajectory file.";
                return false;
            }

            if (trajectoryFiles.Count > 1)
            {
                errorMessage = "Only 1 trajectory file can be processed.";
                return false;
            }

            // Check the trajectory file validity if an explicit file is being used.
            if (!AllDataFolderUsed)
            {
                // Existence is checked before validity, so a missing file gets its own message.
                if (trajectoryFiles.Any(x=>!File.Exists(x)))
                {
                    errorMessage = trajectoryFiles.Count == 1 ? "The specified trajectory file does not exist." : 
                        "At least one of the specified trajectory files does not exist.";
                    return false;
                }

                if (trajectoryFiles.Any(x=> !RevoTrajectoryPoint.IsAValidTrajectoryFile(x, out _)))
                {
                    errorMessage = trajectoryFiles.Count == 1 ? "The specified trajectory file is not valid." : 
                        "At least one of the specified trajectory files is not valid.";
                    return false;
                }
            }

            return true;
        }

        private bool GetRevoData (string trajectoryFile, out IList<RevoTrajectoryPoint> trajectoryPoints, out string errorMessage)
        {
            trajectoryPoints = null;

            // Wraps the list overload; on success that list holds exactly one trajectory.
            if(!GetRevoData(new List<string> { trajectoryFile }, out var loadedTrajectories, out errorMessage))
            {
                return false;
            }

            trajectoryPoints = loadedTrajectories[0];
            return true;
        }

        private bool GetRevoData(IList<string> trajectoryFiles, out IList<IList<RevoTrajectoryPoint>> trajectoryPointsSet, out string errorMessage)
        {
            trajectoryPointsSet = new List<IList<RevoTrajectoryPoint>>(trajectoryFiles.Count());
            errorMessage = "";
            RevoTrajectoryPoint[] trajectoryPoints = default;

            try
            {
                // Files load in order, so trajectoryPointsSet lines up with trajectoryFiles, and
                // the first failure stops the rest.
                foreach(var trajectoryFile in trajectoryFiles)
                {
                    if (!RevoTrajectoryPoint.CreateFromFile(trajectoryFile, out trajectoryPoints, out errorMessage))
                    {
                        // Thrown so that the catch below adds the common prefix to the loader's
                        // message.
                        throw new Exception(errorMessage);
                    }

                    TimeSpan timeSkipLength = TimeSpan.MinValue;
                    int timeSkipIndex;

                    if (FindTimeSkip(trajectoryPoints.Select(x => x.Time).ToList(), out timeSkipLength, out timeSkipIndex))
                    {
                        // Every point from the skip index onward is moved back by the gap length,
                        // which closes the largest pause; only that one gap is closed.
                        for (int i = timeSkipIndex; i < trajectoryPoints.Length; i++)
                        {
                            trajectoryPoints[i].AdjustTime(-timeSkipLength);
                        }
                    }

                    trajectoryPointsSet.Add(trajectoryPoints);
                }

                return true;
            }
            catch (Exception ex)
            {
                errorMessage = $"Error reading trajectory file: {ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// Determine if the provided folder contains files that are Revo data files.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns>Whether or not the provided folder contains Revo data.</returns>
        private static IList<string> IdentifyTrajectoryFiles (string folder)
        {
            var trajectoryFiles = new List<string>();
            if (!String.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                // The extension comparison is exact, so only lower-case .txt files are considered,
                // and each of them is then validated by RevoTrajectoryPoint.
                trajectoryFiles = Directory.GetFiles(folder).Where(x => Path.GetExtension(x) == ".txt")
                                           .Where(x => RevoTrajectoryPoint.IsAValidTrajectoryFile(x, out _)).ToList();
            }

            return trajectoryFiles;
        }

        /// <summary>
        /// Calculates the absolute velocity of each trajectory point.
        /// </summary>
        /// <param name="velocities"></param>
        private static void CalculateVelocity(IList<RevoTrajectoryPoint> trajectory, out double[] velocities)
        {
            // Only X and Y are used, so climbing or descending does not count as motion.
            var xDiffs = trajectory.Select(x => x.X).Diff().ToList();
            // The leading zero pads the start of the list, giving the first point a speed of zero.
            xDiffs.Insert(0, 0);
            var yDiffs = trajectory.Select(x => x.Y).Diff().ToList();
            yDiffs.Insert(0, 0);
            // Planar distance per sample times 100 gives metres per second: a step of 0.003 m in X
            // and 0.004 m in Y is 0.005 m, or 0.5 m/s.
            var absVelocity = Enumerable.Range(0, yDiffs.Count).Select(x => SpecialFunctions.Hypotenuse(xDiffs[x],yDiffs[x]) * s_SampleRateHz);

            // Averaging over 200 samples (two seconds) evens out jitter before GetStaticLocations
            // compares the speeds with its thresholds.
            velocities = Filtering.MovingMeanWindow(absVelocity, s_WindowWidth).ToArray();
        }

        private static void SmoothHeadings (IList<RevoTrajectoryPoint> trajectory, out IList<double> smoothedHeadings)
        {
            // Headings are averaged as unit vectors, so the mean of 359 and 1 comes out near 0.
            var headings = trajectory.Select(x => x.Heading0to360() * Math.PI / 180.0).ToList();

            // Sines and cosines are averaged separately with the same 200-sample window and then
            // recombined.
            var sinMeans = Filtering.MovingMeanWindow(headings.Select(Math.Sin), s_WindowWidth).ToList();
            var cosMeans = Filtering.MovingMeanWindow(headings.Select(Math.Cos), s_WindowWidth).ToList();
            // Atan2 returns -180 to 180 degrees; adding 360 and taking the remainder maps that to
            // 0 to 360, so -90 becomes 270.
            smoothedHeadings = sinMeans.Zip(cosMeans, (s, c) => (Math.Atan2(s, c) * 180.0 / Math.PI + 360.0) % 360.0).ToList();
        }

        /// <summary>
        /// Needs only the trajectory and the image times in Unix seconds, and returns the
        /// trajectory point closest in time to each image that falls inside the trajectory's time
        /// span.
        /// </summary>
        public static bool FindImageTimesInTrajectory(IList<RevoTrajectoryPoint> revoTrajectory, IEnumerable<double> imageTimes,
            out IList<RevoTrajectoryPoint> trajectoryPointsOfImages, out string errorMessage)
        {
            trajectoryPointsOfImages = null;
            errorMessage = "";

            if (revoTrajectory == null || revoTrajectory.Count() < 1)
            {
                errorMessage = "No trajectory data to align images to.";
                return false;
            }

            if (imageTimes == null || imageTimes.Count() < 1)
            {
                errorMessage = "No image times to align with trajectory.";
                return false;
            }

            trajectoryPointsOfImages = new List<RevoTrajectoryPoint>(imageTimes.Count());

            // revoTimes must be ascending, as FindClosestPointInSortedArray expects, and its first
            // and last values then bound the span.
            var revoTimes = revoTrajectory.Select(x => x.TimeStamp).ToArray();
            // Images before the first or after the last trajectory time are left out without an
            // error.
            var imageTimesInTrajectoryInterval = imageTimes.Where(x => (x >= revoTimes.First()) && (x <= revoTimes.Last()));
            trajectoryPointsOfImages = new List<RevoTrajectoryPoint>(imageTimesInTrajectoryInterval.Count());

            // Both indexes are passed by ref and carried from one image to the next, letting the
            // helper continue from its previous result; the image times arrive ascending from
            // GetImageTimes.
            int searchStartIndex = 0;
            int trajPointIndex = default;
            foreach (var imageTimeStamp in imageTimesInTrajectoryInterval)
            {
                if (!CollectionSearches.FindClosestPointInSortedArray(revoTimes, imageTimeStamp, ref trajPointIndex, ref searchStartIndex))
                {
                    errorMessage = "Could not find trajectory point close to image time.";
                    return false;
                }

                trajectoryPointsOfImages.Add(revoTrajectory[trajPointIndex]);
            }

            return true;
        }

        private bool GetFloorInformation(out FloorPlanHandler floorInformation, out string errorMessage)
        {
            floorInformation = null;
            errorMessage = "";

            // Folder mode reads floor data from the data folder; explicit mode reads the given
            // floor file, which Align requests only when a path was supplied.
            if (AllDataFolderUsed)
            {
                if (!String.IsNullOrEmpty(m_AllDataFolder) && Directory.Exists(m_AllDataFolder))
                {
                    return FloorPlanHandler.CreateFromFolder(m_AllDataFolder, out floorInformation, out errorMessage);
                }
                else
                {
                    errorMessage = "Data folder not valid.";
                    return false;
                }
            }
            else
            {
                return FloorPlanHandler.CreateFromFile(m_FloorFilePath, out floorInformation, out errorMessage);
            }
        }

        /// <param name="trajectoryPointsOfImages"></param>
        /// <param name="floorInformation"></param>
        /// <param name="imageFloorNames"></param>
        /// <returns>Whether or not FindNameOfFloor was successful.</returns>
        private static bool FindImageFloors(IList<RevoTrajectoryPoint> trajectoryPointsOfImages, FloorPlanHandler floorInformation,
            out IList<string> imageFloorNames, out string errorMessage)
        {
            errorMessage = "";
            imageFloorNames = null;

            if (floorInformation == null)
            {
                errorMessage = "No floor information provided.";
                return false;
            }

            imageFloorNames = new List<string>();
            try
            {
                foreach (var trajPoint in trajectoryPointsOfImages)
                {
                    string cluster;
                    // Each image's height Z picks the nearest floor's name, and the names are kept
                    // in point order so WriteXMLFile can pair them by index.
                    if(!floorInformation.FindNameOfClosestFloor((double)trajPoint.Z, out cluster, out errorMessage))
                    {
                        return false;
                    }

                    imageFloorNames.Add(cluster);
                }
                
            }
            catch
            {
                // Exceptions from the floor lookup lose their detail and become this general
                // message.
                errorMessage = "Error occured determining image floors.";
                return false;
            }            

            return true;
        }

        /// <summary>
        /// Pairs an image file with the time read from its EXIF data or its name; GetImageTimes
        /// sorts these pairs by time.
        /// </summary>
        private class ImageWithTimeStamp
        {
            public string FilePath;
            public DateTime TimeStamp;
        }
    }
}
