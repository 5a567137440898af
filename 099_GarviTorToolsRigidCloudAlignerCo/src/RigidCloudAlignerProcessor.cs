using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GarviTor.General.Collections;
using GarviTor.General.Extensions;
using GarviTor.Spatial;
using GarviTor.Spatial.ICP;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PCL;
using GarviTor.Spatial.PointClouds;
using GarviTor.Spatial.Transformations;
using GarviTor.Tools.ICPRegistration.Common.Registration;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using GarviTor.VoxelMaps;
using GarviTor.ZEB.Trajectory;
using GarviTor.ZEB.TrajFileHandlers;
using laszip.net;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Tools.RigidCloudAligner.Common
{
    public class RigidCloudAlignerProcessor
    {
        /// <summary>
        /// Cloud information
        /// </summary>
        private class CloudProcessingInformation
        {
            public CloudInputInformation InputInformation { get; set; }
            public laszip_header LASHeader { get; set; }
            public DenseIndexedVoxelMapXYZ VoxelMap { get; set; }
            public Spatial.PCL.PCL.OctreeWithSearchFunctionsWrapper Octree { get; set; }
            public Dictionary<int, List<int>> OverlapIndices { get; set; }
            public Dictionary<int, double> CombinedOverlapPercentage { get; set; }
            public Dictionary<int, double> TargetOverlapPercentage { get; set; }
            public Dictionary<int, double> MovingOverlapPercentage { get; set; }
            public int NumberOfOccupiedVoxels { get; set; }
            public Matrix<double> AppliedTransform { get; set; }

            public CloudProcessingInformation(CloudInputInformation inputInformation)
            {
                InputInformation = inputInformation;
            }

            /// <summary>
            /// Transforms compose with the newest on the left, so the newest is applied last. If T1
            /// was applied and then T2, the stored result is T2 * T1.
            /// </summary>
            public void AddTransform(Matrix<double> transform)
            {
                // The first transform is stored as given. Any later transform is premultiplied
                // onto it.
                if (AppliedTransform == null) AppliedTransform = transform;
                else AppliedTransform = transform * AppliedTransform;
            }
        }

        /// <summary>
        /// Minimum combined overlap percentage a cloud needs with at least one other cloud.
        /// </summary>
        private const double s_MinimumOverlap = 5.0;

        //************************
        // Members Input Variables:
        //************************
        /// <summary>
        /// Filename for the JSON input file.
        /// </summary>
        private readonly string m_JsonFileIn;

        /// <summary>
        /// Length of side of voxel in metric.
        /// </summary>
        private readonly double m_VoxelSize = 1.0;

        /// <summary>
        /// Number of points per voxel to deem as occupied.
        /// </summary>
        private readonly uint m_PopulatedThreshold = 50;

        /// <summary>
        /// Number of points to downsample the overlap area to.
        /// </summary>
        private readonly int m_DownsamplingPointCount = DefaultOverlapFilterCount;

        /// <summary>
        /// Whether to use the voxel overlap areas as more accurate points for aligning.
        /// </summary>
        private readonly bool m_UseVoxelOverlap;

        /// <summary>
        /// The ICP options.
        /// </summary>
        private readonly ICPOptions m_ICPOptions = ICPOptions.CreateDefaultGeneralisedICP();

        /// <summary>
        /// The final overlap percentage to use, rather than calculating it from the cloud overlap.
        /// </summary>
        private readonly int m_FinalOverlapPercentage = -1;

        /// <summary>
        /// Whether to write overlapped files for checking.
        /// </summary>
        private readonly bool m_WriteOverlapFiles;

        /// <summary>
        /// Status message callback.
        /// </summary>
        private readonly Action<string> m_ProgressUpdate;

        //************************
        // Members Created:
        //************************
        /// <summary>
        /// Time at the start of the processing. For total time calculation.
        /// </summary>
        private DateTime m_OverallStartTime;

        /// <summary>
        /// List of information for each cloud.
        /// </summary>
        private List<CloudProcessingInformation> m_CloudProcessingInfo;

        /// <summary>
        /// Total number of clouds.
        /// </summary>
        private int m_NumberOfClouds;

        /// <summary>
        /// Cloud indices not to be moved.
        /// </summary>
        private List<int> m_LockedCloudIndices;

        /// <summary>
        /// List of pairs of indices for clouds that should be aligned.
        /// </summary>
        private List<(int movingCloudIndex, int targetCloudIndex)> m_CloudPairs;
        private Matrix<double> m_TranslationToOrigin = Transformations.IdentityTransform;
        private Matrix<double> m_TranslationFromOrigin = Transformations.IdentityTransform;
        private List<double> m_FitnessScores;
        private Stopwatch m_LasFileReadStopwatch = new();
        private Stopwatch m_VoxelCreationStopwatch = new();
        private Stopwatch m_VoxelComparisonStopwatch = new();
        private TimeSpan m_FilteringTime = TimeSpan.Zero;
        private TimeSpan m_ICPTime = TimeSpan.Zero;
        private Stopwatch m_TransformingStopwatch = new();

        /// <summary>
        /// Default number of points to sample clouds to when performing ICP calculations.
        /// </summary>
        public static int DefaultOverlapFilterCount { get; } = 100000;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="jsonFileIn">JSON file name for transformation information</param>
        /// <param name="voxelSize">Voxel Cube size in metric</param>
        /// <param name="populatedThreshold">Threshold to determine whether a cube is populated</param>
        /// <param name="useVoxelOverlap">Whether to use the voxel overlap as a more accurate point cloud.</param>
        /// <param name="downsamplingPointCount">Number of points to downsample the overlap area to.</param>
        /// <param name="iCPOptions">ICP parameters.</param>
        /// <param name="finalOverlapPercentage">The final overlap percentage.</param>
        /// <param name="writeOverlapFiles"> Whether to write overlapped files for checking.</param>
        /// <param name="onProgressUpdate">Status message callback.</param>
        public RigidCloudAlignerProcessor(string jsonFileIn, double voxelSize, uint populatedThreshold,
            bool useVoxelOverlap, int downsamplingPointCount, ICPOptions iCPOptions, int finalOverlapPercentage, 
            bool writeOverlapFiles, Action<string> onProgressUpdate)
        {
            //Input parameters
            m_JsonFileIn = jsonFileIn;
            m_VoxelSize = voxelSize;
            m_PopulatedThreshold = populatedThreshold;
            m_UseVoxelOverlap = useVoxelOverlap;
            m_DownsamplingPointCount = downsamplingPointCount;
            m_ICPOptions = iCPOptions;
            m_FinalOverlapPercentage = finalOverlapPercentage;
            m_WriteOverlapFiles = writeOverlapFiles;
            m_ProgressUpdate = onProgressUpdate;
        }

        /// <summary>
        /// Performs the alignment of the clouds according to the JSON file.
        /// </summary>
        /// <param name="errorMessage">The description of what went wrong.  Empty string if no error.</param>
        /// <returns>True is the operation succeeded.</returns>
        public bool AlignClouds(out string errorMessage)
        {
            // This start time is used by the first line of the report and by the total processing
            // time at the end.
            m_OverallStartTime = DateTime.Now;

            // Start by writing configuration information.
            InitialReport();

            // Read in the json file.
            if (!ReadCoarseAlignmentFile(out errorMessage)) return false;

            // Check if all clouds are locked.
            if (m_LockedCloudIndices != null && m_NumberOfClouds == m_LockedCloudIndices.Count)
                return OutputUnmovedClouds(out errorMessage);
            
            // Check if there are exactly 2 clouds and fewer than 2 are locked,
            // because we don't need to calculate voxel overlap.
            if (!CheckForTwoClouds(out bool skipToICP, out errorMessage)) return false;

            // Do the voxel overlap stuff.
            if (!skipToICP)
            {
                // Read the input files, transform them and create voxel maps.
                if (!CalculateOverlap(out errorMessage)) return false;

                // Using the voxel overlap counts, calculate the alignment order.
                DefineProcessingOrder(m_CloudProcessingInfo.Select(x => x.CombinedOverlapPercentage).ToList(), m_ProgressUpdate);
            }

            // Align the clouds iteratively.
            if (!PerformICPSequence(out errorMessage)) return false;

            // Final log of timing and output parameters and matrices. 
            FinalReport();

            // return success.
            return true;
        }

        /// <summary>
        /// Provides information about the input values of the algorithm.
        /// </summary>
        private void InitialReport()
        {
            ProgressWithBorder("Cloud Aligner");
            m_ProgressUpdate?.Invoke("Start time: " + m_OverallStartTime.ToString("HH:mm:ss"));
            m_ProgressUpdate?.Invoke("Starting alignment procedure...");
            m_ProgressUpdate?.Invoke($"Voxel Size = {m_VoxelSize};  Populated Threshold = {m_PopulatedThreshold}; " +
                                     (m_UseVoxelOverlap ? "Using Voxel Overlap" : m_FinalOverlapPercentage > 0 ? $"Using Final Overlap {m_FinalOverlapPercentage}%" : "Using calculated final overlap values."));
        }

        /// <summary>
        /// Reads the JSON input file and stored locked cloud indices and cloud processing information.
        /// </summary>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True is the operation succeeded.</returns>
        private bool ReadCoarseAlignmentFile(out string errorMessage)
        {
            var coarseAlignmentFile = CoarseAlignmentFile.ReadFromJson(m_JsonFileIn, out errorMessage);
            if (coarseAlignmentFile == null) return false;

            // Store information in sepate list so it can be modified on the fly.
            m_CloudProcessingInfo = new List<CloudProcessingInformation>(coarseAlignmentFile!.Clouds.Count);
            // Each input record is wrapped so that overlap results and applied transforms can be
            // attached to it without changing the parsed file data.
            coarseAlignmentFile.Clouds.ForEach(x => m_CloudProcessingInfo.Add(new CloudProcessingInformation(x)));
            m_NumberOfClouds = m_CloudProcessingInfo.Count;
            // Locked indices are listed in file order. When no cloud is locked, the list is empty
            // rather than null, so later code can call Count and enumerate it directly.
            m_LockedCloudIndices = m_CloudProcessingInfo.Select((x, i) => x.InputInformation.Locked ? i : -1).Where(x => x!=-1).ToList();

            // Success always leaves an empty message, which matches the contract of AlignClouds.
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Checks whether there are exactly 2 point clouds to align, and if so, whether one needs to be locked and whether the order is important.
        /// </summary>
        /// <param name="skipToICP">Indicates whether the voxel overlap analysis can be skipped and ICP can be directly performed.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True is the operation succeeded.</returns>
        private bool CheckForTwoClouds(out bool skipToICP, out string errorMessage)
        {
            // Defaults to the full voxel overlap path. Only the two-cloud case below turns it off.
            skipToICP = false;
            errorMessage = "";

            // If either of these conditions fail, we need to do the voxel map overlap analysis.
            if (m_UseVoxelOverlap || m_FinalOverlapPercentage < 0)
                return true;

            // Point counts are read only when neither of the two clouds is locked.
            ulong cloud1Count = 0, cloud2Count = 0;
            // The overlap analysis is skipped only when all three hold: voxel overlap is off, a
            // fixed final overlap of zero or more was given, and there are exactly two clouds.
            // With any other count, the normal path runs.
            if (m_CloudProcessingInfo.Count == 2)
            {
                // There are only two clouds, so we can just align the clouds.
                m_CloudPairs = new List<(int movingCloudIndex, int targetCloudIndex)>(1);
                // With one cloud locked, the locked cloud goes first in the pair and the unlocked
                // cloud second. The second element of a pair is the cloud whose transform gets
                // updated and written.
                if (m_LockedCloudIndices.Count == 1)
                {
                    // Always make the moving cloud the other one.
                    m_CloudPairs.Add((m_LockedCloudIndices[0], m_CloudProcessingInfo.FindIndex(x => !x.InputInformation.Locked)));
                }
                else
                {
                    // We need to determine which should be first.  Use the one with most points as the base cloud.
                    if (!LASZFileReadWrite.GetNumberOfPoints(m_CloudProcessingInfo[0].InputInformation.CloudInPath, ref cloud1Count, ref errorMessage))
                        return false;
                    if (!LASZFileReadWrite.GetNumberOfPoints(m_CloudProcessingInfo[1].InputInformation.CloudInPath, ref cloud2Count, ref errorMessage))
                        return false;
                    // The larger cloud goes first, as the fixed side. When the counts are equal,
                    // cloud 2 (index 1) goes first.
                    if (cloud1Count > cloud2Count)
                        m_CloudPairs.Add((0, 1));
                    else m_CloudPairs.Add((1, 0));

                    // Make up some fake overlap percentages in case they are used later.
                    m_CloudProcessingInfo[m_CloudPairs[0].movingCloudIndex].TargetOverlapPercentage = new Dictionary<int, double>(1) { { m_CloudPairs[0].targetCloudIndex, 0.0 } };
                    // These zero entries are keyed so that lookups by the other cloud's index
                    // succeed. In this path the final overlap is fixed, so the values are never
                    // copied into the ICP settings.
                    m_CloudProcessingInfo[m_CloudPairs[0].movingCloudIndex].MovingOverlapPercentage = new Dictionary<int, double>(1) { { m_CloudPairs[0].targetCloudIndex, 0.0 } };
                }

                // There is no voxel map, overlap indices or processing order in this case. The
                // single pair built above is the whole sequence.
                skipToICP = true;
            }

            // Returning true with skipToICP still false means the caller must run the overlap
            // analysis.
            return true;
        }

        /// <summary>
        /// Calculate the overlap volume and radius for each cloud pair.
        /// </summary>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True is the operation succeeded.</returns>
        private bool CalculateOverlap(out string errorMessage)
        {
            ProgressWithBorder("Reading, Transforming and Voxelising Clouds");

            // For each cloud:
            int cloudCounter = 1;
            foreach (CloudProcessingInformation cloud in m_CloudProcessingInfo)
            {
                DateTime start = DateTime.Now;
                m_ProgressUpdate?.Invoke($"Reading cloud {cloudCounter}...");

                // - Open the cloud output las file
                m_LasFileReadStopwatch.Start();
                // Each cloud is read in full. Its arrays are then moved in place by the coarse
                // transform, so all voxel maps describe clouds in the coarse-aligned frame.
                if (!LASZFileReadWrite.ReadLASZFile(cloud.InputInformation.CloudInPath, out double[] cloudXValues, out double[] cloudYValues, out double[] cloudZValues, out laszip_header lasHeader, out errorMessage))
                    return false;
                m_LasFileReadStopwatch.Stop();
                // The header is kept so that later percentage calculations can take the total
                // point count without rereading the file.
                cloud.LASHeader = lasHeader;
                m_ProgressUpdate?.Invoke($"{start.FormatProcessingTime($"Cloud {cloudCounter} read in")} for {cloudXValues.Length:n0} points");

                // This must run before CreateVoxelMaps. Otherwise the overlap would be measured
                // between clouds that have not been coarsely placed.
                ApplyCoarseTransform(cloud, cloudXValues, cloudYValues, cloudZValues, cloudCounter);

                m_VoxelCreationStopwatch.Start();
                if (!CreateVoxelMaps(cloud, cloudXValues, cloudYValues, cloudZValues, cloudCounter, out errorMessage))
                    return false;
                m_VoxelCreationStopwatch.Stop();

                // The counter is 1-based and is only used in progress messages.
                cloudCounter++;
                m_ProgressUpdate?.Invoke("");
            }

            // Comparing the volumes and determine the overlap.
            if (!CompareVoxels(out errorMessage))
                return false;

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Apply the initial translation and rotation to align and manually approximately,
        /// but only if there is a need or a desire.
        /// </summary>
        /// <param name="cloud">Cloud information</param>
        /// <param name="cloudXPoints">X values of the point cloud to be transformed.</param>
        /// <param name="cloudYPoints">Y values of the point cloud to be transformed.</param>
        /// <param name="cloudZPoints">Z values of the point cloud to be transformed.</param>
        /// <param name="cloudCounter">Output cloud counter</param>
        private void ApplyCoarseTransform(CloudProcessingInformation cloud, double[] cloudXPoints, double[] cloudYPoints, double[] cloudZPoints, int cloudCounter)
        {
            // The pattern match covers null as well as identity, so clouds with no coarse
            // transform are left untouched.
            if (cloud.InputInformation.TransformationMatrix is { } transformationMatrix && !transformationMatrix.Equals(Transformations.IdentityTransform))
            {
                m_ProgressUpdate?.Invoke($"Applying coarse transform to cloud {cloudCounter}...");
                ApplyTransform(transformationMatrix, cloudXPoints, cloudYPoints, cloudZPoints);
            }
        }

        /// <summary>
        /// Transforms the point cloud using the transformation matrix.
        /// </summary>
        /// <param name="transformationMatrix">Transformation matrix</param>
        /// <param name="cloudXPoints">X values of the point cloud to be transformed.</param>
        /// <param name="cloudYPoints">Y values of the point cloud to be transformed.</param>
        /// <param name="cloudZPoints">Z values of the point cloud to be transformed.</param>
        private void ApplyTransform(Matrix<double> transformationMatrix, double[] cloudXPoints,
            double[] cloudYPoints, double[] cloudZPoints)
        {
            // An identity or null matrix is skipped so that large clouds are not looped over for
            // nothing.
            if (transformationMatrix != null && !transformationMatrix.Equals(Transformations.IdentityTransform))
            {
                m_TransformingStopwatch.Start();
                for (int j = 0; j < cloudXPoints.Length; j++)
                {
                    // Points are updated through ref, so the caller's arrays hold transformed
                    // coordinates afterwards.
                    PointUtilities.TransformBy(transformationMatrix,
                        ref cloudXPoints[j], ref cloudYPoints[j], ref cloudZPoints[j]);
                }
                m_TransformingStopwatch.Stop();
            }
        }

        /// <summary>
        /// Transforms the point cloud using the transformation matrix.
        /// </summary>
        /// <param name="transformationMatrix">Transformation matrix</param>
        /// <param name="cloudPoints">The point cloud to be transformed.</param>
        private void ApplyTransform(Matrix<double> transformationMatrix, List<PointCloudPoint> cloudPoints)
        {
            m_TransformingStopwatch.Start();
            // Each point object is changed in place. The list itself keeps its order and length.
            cloudPoints.ForEach(x => PointUtilities.InPlaceTransformBy(x, transformationMatrix));
            m_TransformingStopwatch.Stop();
        }

        /// <summary>
        /// Create the voxel maps based on the point clouds in the arrays provided.
        /// </summary>
        /// <param name="cloud">Cloud information.</param>
        /// <param name="cloudXValues">X values of the point cloud.</param>
        /// <param name="cloudYValues">Y values of the point cloud.</param>
        /// <param name="cloudZValues">Z values of the point cloud.</param>
        /// <param name="cloudCounter">Output cloud counter</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True is the operation succeeded.</returns>
        private bool CreateVoxelMaps(CloudProcessingInformation cloud, double[] cloudXValues, double[] cloudYValues, double[] cloudZValues, int cloudCounter, out string errorMessage)
        {
            DateTime start = DateTime.Now;
            // The map is built from the already transformed coordinates. Voxel indices therefore
            // refer to the coarse-aligned positions.
            cloud.VoxelMap = new DenseIndexedVoxelMapXYZ(PointCloudPointArray.CreatePointCloudPointArray(cloudXValues, cloudYValues, cloudZValues),
                m_VoxelSize, m_PopulatedThreshold);
            // Voxel edges must be set before ProcessData fills the map. Passing null leaves the
            // bounds to the map itself.
            if (!cloud.VoxelMap.CalculateVoxelEdgesAsMultipleOfSize(null, out errorMessage)) return false;
            if (!cloud.VoxelMap.ProcessData(out errorMessage)) return false;
            m_ProgressUpdate?.Invoke(start.FormatProcessingTime($"Cloud {cloudCounter} map created in"));
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Compares the voxel volumes created for each individual cloud 
        /// to identify the sections that overlap. The more overlap, 
        /// the closer to alignment.
        /// </summary>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True is the operation succeeded.</returns>
        private bool CompareVoxels(out string errorMessage)
        {
            ProgressWithBorder("Identifying Overlap Areas");

            // We'll store a collection of the overlaps found for each cloud.
            // During processing we now initialise the lists in the overlapping indices field.
            for (int i = 0; i < m_NumberOfClouds; i++)
            {
                // Each cloud gets one entry per other cloud, so n-1 is the final size of these
                // dictionaries.
                m_CloudProcessingInfo[i].CombinedOverlapPercentage =
                    new Dictionary<int, double>(m_NumberOfClouds-1);
                m_CloudProcessingInfo[i].TargetOverlapPercentage =
                    new Dictionary<int, double>(m_NumberOfClouds - 1);
                m_CloudProcessingInfo[i].MovingOverlapPercentage =
                    new Dictionary<int, double>(m_NumberOfClouds - 1);
                // These lists are only filled when voxel overlap points or overlap files are
                // needed. In other cases they stay empty.
                m_CloudProcessingInfo[i].OverlapIndices = new Dictionary<int, List<int>>();
            }

            //For all clouds, compare to determine (1) overlap and (2) position of overlap.
            for (int i = 0; i < m_NumberOfClouds - 1; i++)
            {
                // Each unordered pair is compared once, with j > i. The results are then written
                // into both clouds' dictionaries, keyed by the other cloud.
                for (int j = i + 1; j < m_NumberOfClouds; j++)
                {
                    //For each individual voxel in i:
                    List<int> overlapIndices1_2 = new List<int>(); // Indices in cloud 1 in overlap found in cloud 2
                    List<int> overlapIndices2_1 = new List<int>(); // Indices in cloud 2 in overlap found in cloud 1
                    DateTime start = DateTime.Now;
                    uint overlapVoxelCount = 0;
                    uint combinedOverlapIndexCount = 0;
                    m_ProgressUpdate?.Invoke($"Comparing clouds {i + 1} and {j + 1}...");
                    m_VoxelComparisonStopwatch.Start();
                    if (!CompareVoxelMaps(i, j, overlapIndices1_2, overlapIndices2_1,
                            ref overlapVoxelCount, ref combinedOverlapIndexCount,
                            out int cloud1OccupiedVoxelCount, out int cloud2OccupiedVoxelCount,
                            out errorMessage))
                        return false;

                    m_VoxelComparisonStopwatch.Stop();

                    //Put number of occupied voxels in map data
                    m_CloudProcessingInfo[i].NumberOfOccupiedVoxels = cloud1OccupiedVoxelCount;
                    m_CloudProcessingInfo[j].NumberOfOccupiedVoxels = cloud2OccupiedVoxelCount;

                    // Overlap / merge area as a percentage of the total volume.
                    var totalPointCount = LASZFileReadWrite.GetNumberOfPoints(m_CloudProcessingInfo[i].LASHeader) +
                        LASZFileReadWrite.GetNumberOfPoints(m_CloudProcessingInfo[j].LASHeader);
                    // The denominator is both clouds' full point counts, so the value is the same
                    // seen from either cloud. Example: 3,000 overlap points in total out of 60,000
                    // + 40,000 points gives 3%.
                    double combinedOverlapPercentage = 100.0 * combinedOverlapIndexCount / totalPointCount;
                    m_CloudProcessingInfo[i].CombinedOverlapPercentage.Add(j, combinedOverlapPercentage);
                    m_CloudProcessingInfo[j].CombinedOverlapPercentage.Add(i, combinedOverlapPercentage);

                    // This is each cloud's own share. Example: 6,000 of 60,000 points of cloud i
                    // lie in shared voxels, which gives 10%.
                    double cloudIOverlap = 100.0 * overlapIndices1_2.Count / LASZFileReadWrite.GetNumberOfPoints(m_CloudProcessingInfo[i].LASHeader);
                    double cloudJOverlap = 100.0 * overlapIndices2_1.Count / LASZFileReadWrite.GetNumberOfPoints(m_CloudProcessingInfo[j].LASHeader);
                    // For cloud i, the Target entry is its own share and the Moving entry is the
                    // other cloud's share. Cloud j stores the mirror image.
                    m_CloudProcessingInfo[i].TargetOverlapPercentage.Add(j, cloudIOverlap);
                    m_CloudProcessingInfo[i].MovingOverlapPercentage.Add(j, cloudJOverlap);
                    m_CloudProcessingInfo[j].TargetOverlapPercentage.Add(i, cloudJOverlap);
                    m_CloudProcessingInfo[j].MovingOverlapPercentage.Add(i, cloudIOverlap);

                    // The per-cloud point counts appear in the message only when voxel overlap is
                    // used.
                    string message = $"{start.FormatProcessingTime("Maps compared in")} with {overlapVoxelCount:n0} overlapping voxels"
                                     + (m_UseVoxelOverlap ? $" = {overlapIndices1_2.Count:n0} & {overlapIndices2_1.Count:n0} points " : "")
                                     + $" = {cloudIOverlap,2:f0}% & {cloudJOverlap,2:f0}% combined = {combinedOverlapPercentage,2:f0}%";
                    m_ProgressUpdate?.Invoke(message);

                    if (m_UseVoxelOverlap || m_WriteOverlapFiles)
                    {
                        // Put the points in voxels in overlap sorted to store the correct index.
                        overlapIndices1_2.Sort();
                        m_CloudProcessingInfo[i].OverlapIndices.Add(j, overlapIndices1_2);
                        overlapIndices2_1.Sort();
                        m_CloudProcessingInfo[j].OverlapIndices.Add(i, overlapIndices2_1);
                    }

                    //Create output of overlap points as laz file for debugging.
                    if (m_WriteOverlapFiles && overlapIndices1_2 != null && overlapIndices1_2.Count > 0)
                    {
                        m_LasFileReadStopwatch.Start();
                        // The overlap file is written next to cloud i's output. Its name holds the
                        // 1-based pair numbers.
                        string cloudOverlapPath = Path.Combine(Path.GetDirectoryName(m_CloudProcessingInfo[i].InputInformation.CloudOutPath), $"Cloud {i + 1}-{j + 1} Overlap.laz");
                        m_ProgressUpdate?.Invoke($"Writing Cloud {i + 1}-{j + 1} Overlap file...");
                        // - Open the cloud output las file
                        if (!FolderUtilities.CreateFolderForFile(cloudOverlapPath, "overlap point cloud", out errorMessage))
                            return false;
                        // Points are taken from the original input file, not from the transformed
                        // arrays, so the file is in the input coordinates.
                        if (!LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(m_CloudProcessingInfo[i].InputInformation.CloudInPath, cloudOverlapPath, overlapIndices1_2, out errorMessage))
                            return false;
                        m_LasFileReadStopwatch.Stop();
                    }

                    // Add this break line to make it clear there is a break in the processing list.
                    m_ProgressUpdate?.Invoke("");
                }

                // If not overlapped report error and stop.
                if (m_CloudProcessingInfo[i].CombinedOverlapPercentage.All(x => x.Value < s_MinimumOverlap))
                {
                    // The message uses the 1-based cloud number, to match the other progress
                    // lines.
                    errorMessage = $"Cloud {i+1} does not have sufficient overlap with any other clouds.";
                    return false;
                }
            }

            // The last cloud is not reached by the loop above, so it is checked here.
            if (m_NumberOfClouds > 1 && m_CloudProcessingInfo[m_NumberOfClouds - 1].CombinedOverlapPercentage.All(x => x.Value < s_MinimumOverlap))
            {
                errorMessage = $"Cloud {m_NumberOfClouds} does not have sufficient overlap with any other clouds.";
                return false;
            }

            // Return success.
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Compares two voxel maps to determine the overlap areas.
        /// </summary>
        /// <param name="cloud1Index">Cloud 1 index</param>
        /// <param name="cloud2Index">Cloud 2 index</param>
        /// <param name="overlapIndices1_2">Collection of overlap voxels in Cloud 1 map that are occupied in Cloud 2 map.</param>
        /// <param name="overlapIndices2_1">Collection of overlap voxels in Cloud 2 map that are occupied in Cloud 1 map.</param>
        /// <param name="overlapVoxelCount">Number of voxels that overlap.</param>
        /// <param name="combinedOverlapIndexCount">Number of points that overlap.</param>
        /// <param name="cloud1OccupiedVoxels">Voxel count for Cloud 1 voxel map. Note that this is only from cloud1 perspective.</param>
        /// <param name="cloud2OccupiedVoxels">Voxel count for Cloud 2 voxel map. Note that this is only from cloud2 perspective.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True is the operation succeeded.</returns>
        private bool CompareVoxelMaps(int cloud1Index, int cloud2Index, 
            List<int> overlapIndices1_2, List<int> overlapIndices2_1, 
            ref uint overlapVoxelCount, ref uint combinedOverlapIndexCount,
            out int cloud1OccupiedVoxels, out int cloud2OccupiedVoxels, out string errorMessage)
        {
            cloud1OccupiedVoxels = 0;
            var cloud1 = m_CloudProcessingInfo[cloud1Index].VoxelMap;
            var cloud2 = m_CloudProcessingInfo[cloud2Index].VoxelMap;
            // The centre of cloud 1's voxel is tested against cloud 2's grid. For example, with
            // first edge 10.0, cube size 1.0 and index 3, the centre is 10.0 + 0.5 + 3.0 = 13.5.
            double halfVoxelSize = cloud1.CubeSize / 2;
            uint cloud1XIndex = 0, cloud1YIndex = 0, cloud1ZIndex = 0;
            int cloud2XIndex = 0, cloud2YIndex = 0, cloud2ZIndex = 0;
            foreach (var cloud1IndicesInVoxel in cloud1.MapData)
            {
                cloud1.XYZFromCombined(cloud1IndicesInVoxel.Key, out cloud1XIndex, out cloud1YIndex, out cloud1ZIndex);
                // Voxels below the populated threshold are ignored both for occupancy and for
                // overlap.
                if (cloud1.IsVoxelPopulated(cloud1XIndex, cloud1YIndex, cloud1ZIndex))
                {
                    cloud1OccupiedVoxels++;
                    double xCentre = cloud1.XFirstEdge + halfVoxelSize + cloud1.CubeSize * cloud1XIndex;
                    double yCentre = cloud1.YFirstEdge + halfVoxelSize + cloud1.CubeSize * cloud1YIndex;
                    double zCentre = cloud1.ZFirstEdge + halfVoxelSize + cloud1.CubeSize * cloud1ZIndex;
                    // GetIndices is false when the centre falls outside cloud 2's grid. Such
                    // voxels cannot overlap.
                    if (cloud2.GetIndices(xCentre, yCentre, zCentre, out cloud2XIndex, out cloud2YIndex,
                            out cloud2ZIndex) &&
                        cloud2.IsVoxelPopulated(cloud2XIndex, cloud2YIndex, cloud2ZIndex))
                    {
                        overlapVoxelCount++;
                        var cloudIndices =
                            cloud1.CloudIndicesInVoxel(cloud1XIndex, cloud1YIndex, cloud1ZIndex);
                        // Points from both clouds are added to the combined count, so it can be
                        // compared with the sum of both clouds' totals.
                        combinedOverlapIndexCount += (uint)cloudIndices.Count;
                        overlapIndices1_2.AddRange(cloudIndices);
                        // The indices come back signed from GetIndices. The casts assume they are
                        // zero or more, which a successful lookup gives.
                        cloudIndices = cloud2.CloudIndicesInVoxel((uint)cloud2XIndex, (uint)cloud2YIndex, (uint)cloud2ZIndex);
                        combinedOverlapIndexCount += (uint)cloudIndices.Count;
                        overlapIndices2_1.AddRange(cloudIndices);
                    }
                }
            }
            // Cloud 2's count covers its whole map, not only the voxels visited from cloud 1.
            cloud2OccupiedVoxels = cloud2.CountPopulatedVoxels();
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Compares two Octree's to determine the overlap volumes.
        /// </summary>
        /// <param name="cloud1Index">Cloud 1 index</param>
        /// <param name="cloud2Index">Cloud 2 index</param>
        /// <param name="overlapIndices1_2">Collection of overlap voxels in Cloud 1 map that are occupied in Cloud 2 map.</param>
        /// <param name="overlapIndices2_1">Collection of overlap voxels in Cloud 2 map that are occupied in Cloud 1 map.</param>
        /// <param name="overlapCount">Number of overlap voxels.</param>
        /// <param name="cloud1OccupiedVoxels">Voxel count for Cloud 1 voxel map. Note that this is only from cloud1 perspective.</param>
        /// <param name="cloud2OccupiedVoxels">Voxel count for Cloud 2 voxel map. Note that this is only from cloud2 perspective.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True is the operation succeeded.</returns>
        private bool CompareOctrees(int cloud1Index, int cloud2Index, 
            List<int> overlapIndices1_2, List<int> overlapIndices2_1, ref uint overlapCount,
            out int cloud1OccupiedVoxels, out int cloud2OccupiedVoxels, out string errorMessage)
        {
            cloud1OccupiedVoxels = 0;
            cloud2OccupiedVoxels = 0;
            double[] centreXValues = null;
            double[] centreYValues = null;
            double[] centreZValues = null;
            int centreCount = 0;
            if (!m_CloudProcessingInfo[cloud1Index].Octree.GetOccupiedVoxelCentres(ref centreXValues, ref centreYValues, ref centreZValues,
                    ref centreCount))
            {
                errorMessage = "Error finding cloud occupied voxel centres.";
                return false;
            }

            int octreeCloud1VoxelCentreIndex = 0, octreeCloud2VoxelCentreIndex = 0;
            int[] cloudIndices = null, cloud2Indices = null;
            for (int i = 0; i < centreCount; i++)
            {
                if (m_CloudProcessingInfo[cloud1Index].Octree.CheckVoxelOccupancyAndStore(centreXValues[i], centreYValues[i], centreZValues[i], m_PopulatedThreshold, ref octreeCloud1VoxelCentreIndex))
                {
                    cloud1OccupiedVoxels++;
                    if (m_CloudProcessingInfo[cloud2Index].Octree.CheckVoxelOccupancyAndStore(centreXValues[i], centreYValues[i], centreZValues[i], m_PopulatedThreshold, ref octreeCloud2VoxelCentreIndex))
                    {
                        overlapCount++;
                        if (m_UseVoxelOverlap)
                        {
                            m_CloudProcessingInfo[cloud1Index].Octree.GetIndicesInMostRecentVoxelSearch(octreeCloud1VoxelCentreIndex, ref cloudIndices);
                            overlapIndices1_2.AddRange(cloudIndices);
                            m_CloudProcessingInfo[cloud2Index].Octree.GetIndicesInMostRecentVoxelSearch(octreeCloud2VoxelCentreIndex, ref cloud2Indices);
                            overlapIndices2_1.AddRange(cloud2Indices);
                        }
                    }
                }
            }
            if (!m_CloudProcessingInfo[cloud2Index].Octree.CountOccupiedVoxels(m_PopulatedThreshold, ref cloud2OccupiedVoxels))
            {
                errorMessage = $"Error counting occupied voxels in cloud {cloud2Index}";
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// This method uses the size of overlap to define the order 
        /// in which the clouds should be aligned.
        /// The clouds with the most overlap are done first, 
        /// with the base cloud initially being the one with the 
        /// most overlap in total with all the other clouds.
        /// </summary>
        /// <param name="allCloudOverlaps">List of dictionaries containing overlap percentages between the clouds.</param>
        /// <param name="progressUpdate">Status message callback.</param>
        private void DefineProcessingOrder(
            List<Dictionary<int, double>> allCloudOverlaps, Action<string> progressUpdate = null)
        {
            ProgressWithBorder("Calculating Alignment Order");
            DefineProcessingOrder(m_CloudProcessingInfo.Select(x => x.CombinedOverlapPercentage).ToList(), m_LockedCloudIndices, out m_CloudPairs, m_ProgressUpdate);
        }

        /// <summary>
        /// This method uses the size of overlap to define the order 
        /// in which the clouds should be aligned.
        /// If there are locked clouds, they are all used as the starting clouds.
        /// The clouds with the most overlap are done first, 
        /// with the base cloud initially being the one with the 
        /// most overlap in total with all the other clouds.
        /// </summary>
        /// <param name="allCloudOverlaps">List of dictionaries containing overlap percentages between the clouds.</param>
        /// <param name="lockedCloudIndices">List of cloud indices which are locked and shouldn't move.</param>
        /// <param name="cloudPairs">Output pairs list containing moving and target indices.</param>
        /// <param name="progressUpdate">Status message callback.</param>
        public static void DefineProcessingOrder(List<Dictionary<int, double>> allCloudOverlaps, List<int> lockedCloudIndices,
            out List<(int movingCloudIndex, int targetCloudIndex)> cloudPairs, Action<string> progressUpdate = null)
        {
            // One dictionary per cloud is expected, keyed by the other cloud's index.
            int numberOfClouds = allCloudOverlaps.Count;
            //We're going to store the clouds in order for processing.
            List<int> indicesOfCloudsSelected = new List<int>(numberOfClouds);

            //Start with the one with the greatest overall overlap.
            double maxOverlap = 0.0;
            int baseIndex = -1;

            // If there are any locked clouds, they are the starting clouds.
            if (!lockedCloudIndices.IsNullOrEmpty())
                indicesOfCloudsSelected.AddRange(lockedCloudIndices);
            else
            {
                //We look for the cloud that has the strongest overlap with other clouds on average.
                for (int i = 0; i < numberOfClouds; i++)
                {
                    // The total is the sum of the pairwise combined percentages. For example, 12%
                    // + 5% + 0% gives 17.
                    double overlap = allCloudOverlaps[i].Sum(x => x.Value);
                    // The comparison is strict, so on a tie the lower index is kept.
                    if (overlap > maxOverlap)
                    {
                        maxOverlap = overlap;
                        baseIndex = i;
                    }
                }
                progressUpdate?.Invoke($"Cloud with greatest total overlap is cloud {baseIndex+1}");
                indicesOfCloudsSelected.Add(baseIndex);
            }

            cloudPairs = new List<(int movingCloudIndex, int targetCloudIndex)>();

            // Get the pair with the strongest overlap for each iteration.
            int numberSelected = indicesOfCloudsSelected.Count;
            // Each pass adds exactly one unplaced cloud. The loop therefore runs once per cloud
            // that was not selected at the start.
            for (int i = 0; i < numberOfClouds - numberSelected; i++)
            {
                maxOverlap = 0.0;
                baseIndex = -1;
                int finalIndex = -1;

                // We search for the cloud that has the strongest overlap on every iteration.
                foreach (var index in indicesOfCloudsSelected)
                {
                    // For each placed cloud, this finds its strongest link to an unplaced cloud.
                    // The strongest of these links across all placed clouds wins the pass.
                    int strongestOverlapIndex = allCloudOverlaps[index]
                        .Where(x => !indicesOfCloudsSelected.Contains(x.Key)).Aggregate((x, y) => x.Value > y.Value? x : y).Key;
                    double overlap = allCloudOverlaps[index][strongestOverlapIndex];
                    if (overlap > maxOverlap)
                    {
                        maxOverlap = overlap;
                        finalIndex = strongestOverlapIndex;
                        baseIndex = index;
                    }
                }
                indicesOfCloudsSelected.Add(finalIndex);
                // The first element is the cloud already placed and the second is the newly added
                // cloud. Later stages move the second element.
                cloudPairs.Add((baseIndex, finalIndex));
            }

            foreach (var index in lockedCloudIndices)
            {
                progressUpdate?.Invoke($"Cloud: {index + 1} is locked." );
            }

            foreach ((int movingCloudIndex, int targetCloudIndex) in cloudPairs)
            {
                // Reported percentages are the combined overlap of the pair. That value is the
                // same from either side.
                progressUpdate?.Invoke($"Will align cloud: {targetCloudIndex + 1} on to {movingCloudIndex + 1} ({allCloudOverlaps[targetCloudIndex][movingCloudIndex],2:f0}%)" );
            }
        }

        /// <summary>
        /// Performs alignment of clouds based on defined order, using selected options.
        /// </summary>
        /// <param name="errorMessage">The description of what went wrong.</param>
        private bool PerformICPSequence(out string errorMessage)
        {
            ProgressWithBorder("Aligning Clouds");

            // First, output any locked clouds.
            if (!OutputUnmovedClouds(out errorMessage))
                return false;

            // Now do any transformations and write them out.
            m_FitnessScores = new List<double>(m_CloudPairs.Count);
            // Both origin shifts are reset here, so that the first pair does not start from shifts
            // left over from an earlier run.
            m_TranslationFromOrigin = Transformations.IdentityTransform;
            m_TranslationToOrigin = Transformations.IdentityTransform;
            bool result = m_UseVoxelOverlap
                ? PerformICPSequenceWithVoxelOverlap(out errorMessage)
                : PerformICPSequenceWithEuclideanOverlap(out errorMessage); 
            return result;
        }

        /// <summary>
        /// Copies input files to output files where the cloud is locked.
        /// </summary>
        /// <param name="errorMessage">The description of what went wrong.</param>
        private bool OutputUnmovedClouds(out string errorMessage)
        {
            // Have to write out the locked section first.
            if (m_LockedCloudIndices.Count > 0)
                foreach (var index in m_LockedCloudIndices)
                {
                    if (!string.IsNullOrEmpty(m_CloudProcessingInfo[index].InputInformation.CloudOutPath))
                    {
                        m_ProgressUpdate?.Invoke($"Copying locked cloud {index+1}...");
                        if (!CopyFilesWithoutTransform(index, out errorMessage)) 
                            return false;
                    }
                }
            else
            {
                //Write out the first 'after lock' (or original first) set of files.
                int baseCloudIndex = m_CloudPairs[0].movingCloudIndex;
                // The base cloud's output depends only on its coarse transform. No ICP result is
                // ever added to it.
                var firstTransformationMatrix = m_CloudProcessingInfo[baseCloudIndex].InputInformation.TransformationMatrix;
                if (firstTransformationMatrix != null && !firstTransformationMatrix.Equals(Transformations.IdentityTransform))
                {
                    m_ProgressUpdate?.Invoke($"Transforming and writing base cloud {baseCloudIndex+1}...");
                    if (!FolderUtilities.CreateFolderForFile(m_CloudProcessingInfo[baseCloudIndex].InputInformation.CloudOutPath, "base point cloud", out errorMessage))
                        return false;
                    if (!LASZFileReadWrite.ReadTransformAndWritePointsToLASZFile(m_CloudProcessingInfo[baseCloudIndex].InputInformation.CloudInPath, m_CloudProcessingInfo[baseCloudIndex].InputInformation.CloudOutPath, firstTransformationMatrix, out errorMessage))
                        return false;
                    // Files linked to the base cloud, such as trajectories, receive the same
                    // coarse transform as the cloud.
                    if (!AlignAndWriteAnyOtherOutputs(m_CloudProcessingInfo[baseCloudIndex].InputInformation.FilesToTransform, firstTransformationMatrix, out errorMessage))
                        return false;
                }
                else
                {
                    m_ProgressUpdate?.Invoke($"Copying base cloud {baseCloudIndex+1}...");
                    if (!CopyFilesWithoutTransform(baseCloudIndex, out errorMessage))
                        return false;
                }
            }

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Copies input files to output, without any alignment since they are locked.
        /// </summary>
        /// <param name="cloudIndex">Cloud index</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        private bool CopyFilesWithoutTransform(int cloudIndex, out string errorMessage)
        {
            try
            {
                if (!FolderUtilities.CreateFolderForFile(m_CloudProcessingInfo[cloudIndex].InputInformation.CloudOutPath, "point cloud", out errorMessage))
                    return false;
                // An existing output is overwritten.
                File.Copy(m_CloudProcessingInfo[cloudIndex].InputInformation.CloudInPath, m_CloudProcessingInfo[cloudIndex].InputInformation.CloudOutPath, true);

                var filesToAlign = m_CloudProcessingInfo[cloudIndex].InputInformation.FilesToTransform;
                if (!filesToAlign.IsNullOrEmpty())
                {
                    foreach (var file in m_CloudProcessingInfo[cloudIndex].InputInformation.FilesToTransform)
                    {
                        if (!FolderUtilities.CreateFolderForFile(file.OutputFilePath, "transformed data", out errorMessage))
                            return false;
                        File.Copy(file.InputFilePath, file.OutputFilePath, true);
                    }
                }
            } 
            catch (Exception ex)
            {
                // Any IO exception is turned into an error message, so the caller only has to
                // check the return value.
                errorMessage = $"Error trying to copy locked file: {ex.Message}.";
                return false;
            }

            // Report success.
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Runs the ICP process based on the Voxel Overlap section.
        /// </summary>
        /// <param name="errorMessage">The description of what went wrong.</param>
        private bool PerformICPSequenceWithVoxelOverlap(out string errorMessage)
        {
            var localFilteringStopwatch = new Stopwatch();
            var localICPStopwatch = new Stopwatch();

            foreach ((int movingCloudIndex, int targetCloudIndex) in m_CloudPairs)
            {
                // The pair's second element, the newly added cloud, is passed as the moving cloud.
                // The first element is passed as the target.
                if (!PerformICPSequenceWithVoxelOverlap(targetCloudIndex, movingCloudIndex, ref localICPStopwatch, ref localFilteringStopwatch, out ICPResults iCPResults, out errorMessage))
                    return false;
                // The ICP result is applied to the newly added cloud, so its output is written
                // straight after it is aligned.
                if (!ReportAndApplyICP(iCPResults.FitnessScore, iCPResults.Transformation, targetCloudIndex, out errorMessage))
                    return false;
            }
            // The local timers run across all pairs. Their totals are copied once at the end.
            m_FilteringTime = localFilteringStopwatch.Elapsed;
            m_ICPTime = localICPStopwatch.Elapsed;
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Aligns a single source cloud with a single target cloud.
        /// </summary>
        /// <param name="movingIndex">Index of source cloud.</param>
        /// <param name="targetIndex">Index of the target cloud.</param>
        /// <param name="iCPStopwatch">ICP timer.</param>
        /// <param name="filteringStopwatch">Filtering time.</param>
        /// <param name="iCPResults">Results of the ICP.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        private bool PerformICPSequenceWithVoxelOverlap(int movingIndex, int targetIndex, 
            ref Stopwatch iCPStopwatch, ref Stopwatch filteringStopwatch, out ICPResults iCPResults, out string errorMessage) 
        {
            iCPResults = null;

            //Align the two clouds.

            DateTime start = DateTime.Now;
            m_ProgressUpdate?.Invoke($"Aligning cloud {movingIndex + 1} to {targetIndex + 1}...");
            m_ProgressUpdate?.Invoke($"Reading overlap points of cloud {targetIndex + 1}...");
            m_LasFileReadStopwatch.Start();
            // Read in overlap points in order from cloud.
            if (!LASZFileReadWrite.ReadSortedPointsFromLASZFile(m_CloudProcessingInfo[targetIndex].InputInformation.
                    CloudInPath, m_CloudProcessingInfo[targetIndex].OverlapIndices[movingIndex],
                    out _, out double[] cloudXPoints, out double[] cloudYPoints, out double[] cloudZPoints, out errorMessage))
                return false;
            m_LasFileReadStopwatch.Stop();
            m_ProgressUpdate?.Invoke(start.FormatProcessingTime("Overlap points read in "));

            //Filter
            filteringStopwatch.Start();
            m_ProgressUpdate?.Invoke($"Points in target overlap area before filtering = {cloudXPoints.Length:n0}");
            // The target overlap is downsampled first and transformed afterwards. This transforms
            // fewer points.
            if (!NormalSpaceSamplingFilter(cloudXPoints, cloudYPoints,
                    cloudZPoints, m_DownsamplingPointCount,
                    out double[] comparisonXs, out double[] comparisonYs, out double[] comparisonZs, out errorMessage, "target cloud overlap"))
                return false;
            filteringStopwatch.Stop();

            //Free up memory
            cloudXPoints = null;
            cloudYPoints = null;
            cloudZPoints = null;

            //Transform points in overlap of target cloud.
            TransformTargetCloud(targetIndex, movingIndex, 
                comparisonXs, comparisonYs, comparisonZs);

            //Read in overlap points in order from cloud to rotate.
            m_ProgressUpdate?.Invoke($"Reading overlap points of cloud {movingIndex + 1}...");
            start = DateTime.Now;
            m_LasFileReadStopwatch.Start();
            if (!LASZFileReadWrite.ReadSortedPointsFromLASZFile(m_CloudProcessingInfo[movingIndex].InputInformation.
                    CloudInPath, m_CloudProcessingInfo[movingIndex].OverlapIndices[targetIndex],
                    out _, out double[] cloudToAlignXs, out double[] cloudToAlignYs, out double[] cloudToAlignZs, out errorMessage))
                return false;
            m_ProgressUpdate?.Invoke(start.FormatProcessingTime("Overlap points of cloud to align read in "));
            m_LasFileReadStopwatch.Stop();

            //Transform points in overlap of moving cloud.
            TransformMovingCloud(targetIndex, movingIndex, cloudToAlignXs, cloudToAlignYs, cloudToAlignZs);

            //Filter
            filteringStopwatch.Start();
            m_ProgressUpdate?.Invoke($"Points in moving overlap area before filtering = {cloudToAlignXs.Length:n0}");
            if (!NormalSpaceSamplingFilter(cloudToAlignXs, cloudToAlignYs,
                    cloudToAlignZs, m_DownsamplingPointCount,
                    out double[] sourceXs, out double[] sourceYs, out double[] sourceZs, out errorMessage, "moving cloud overlap"))
                return false;
            filteringStopwatch.Stop();

            //Free up memory
            cloudToAlignXs = null;
            cloudToAlignYs = null;
            cloudToAlignZs = null;

            //Finish moving to origin.
            if (!Translations.TranslateToOrigin(comparisonXs, comparisonYs, comparisonZs,
                    sourceXs, sourceYs, sourceZs,
                    out m_TranslationFromOrigin, out m_TranslationToOrigin, 
                    out errorMessage, m_ProgressUpdate))
                return false;

            //Run the ICP functions.
            m_ProgressUpdate?.Invoke($"Running registration on clouds {movingIndex+1} and {targetIndex+1}...");
            try
            {
                iCPStopwatch.Start();
                // A false return with no exception is reported as a generic failure.
                if (!Spatial.PCL.DllWrapper.ICP3D(comparisonXs, comparisonYs,
                        comparisonZs, sourceXs, sourceYs, sourceZs,
                        m_ICPOptions, out iCPResults))
                {
                    errorMessage = "ICP failure.";
                    return false;
                }
                iCPStopwatch.Stop();
                
                //Free up more memory
                comparisonXs = null;
                comparisonYs = null;
                comparisonZs = null;
                sourceXs = null;
                sourceYs = null;
                sourceZs = null;
            } 
            catch (Exception ex) 
            { 
                errorMessage = $"ICP error: {ex.Message}";
                return false;
            }

            // Add this break line to make it clear there is a break in the processing list.
            m_ProgressUpdate?.Invoke("");
            return true;
        }

        /// <summary>
        /// Applies the transforms to the target cloud.
        /// </summary>
        /// <param name="indexOfTarget">Index of target cloud.</param>
        /// <param name="indexOfMoving">Index of cloud being aligned.</param>
        /// <param name="x">X points.</param>
        /// <param name="y">Y points.</param>
        /// <param name="z">Z points.</param>
        private void TransformTargetCloud(int indexOfTarget, int indexOfMoving, double[] x, double[] y, double[] z)
        {
            // The target cloud uses its own applied transform.
            ApplyTransformations(indexOfTarget, indexOfMoving, indexOfTarget, x, y, z);
        }

        /// <summary>
        /// Applies the transforms to the aligning cloud.
        /// </summary>
        /// <param name="indexOfTarget">Index of target cloud.</param>
        /// <param name="indexOfMoving">Index of cloud being aligned.</param>
        /// <param name="x">X points.</param>
        /// <param name="y">Y points.</param>
        /// <param name="z">Z points.</param>
        private void TransformMovingCloud(int indexOfTarget, int indexOfMoving, double[] x, double[] y, double[] z)
        {
            // Apply the transform of the cloud being aligned to, and
            ApplyTransformations(indexOfMoving, indexOfTarget, indexOfTarget, x, y, z);

            // Also apply to the cloud being aligned to.
            if (m_CloudProcessingInfo[indexOfTarget].AppliedTransform != null)
                m_CloudProcessingInfo[indexOfMoving].AddTransform(m_CloudProcessingInfo[indexOfTarget].AppliedTransform);
        }

        /// <summary>
        /// Applies transforms to an individual cloud.
        /// </summary>
        /// <param name="indexOfCloudToTransform">Index of cloud being transformed.</param>
        /// <param name="indexOfOtherCloud">Index of other cloud.</param>
        /// <param name="appliedTransformIndex">The actual index of the cloud with the applied transform required.</param>
        /// <param name="x">X points.</param>
        /// <param name="y">Y points.</param>
        /// <param name="z">Z points.</param>
        private void ApplyTransformations(int indexOfCloudToTransform, int indexOfOtherCloud, 
            int appliedTransformIndex, double[] x, double[] y, double[] z)
        {
            //Consecutively up to now transformed clouds.
            Matrix<double> transform = Transformations.IdentityTransform;
            // The coarse transform comes first, and any applied transform is premultiplied after
            // it.
            if (m_CloudProcessingInfo[indexOfCloudToTransform].InputInformation.TransformationMatrix != null)
                transform = m_CloudProcessingInfo[indexOfCloudToTransform].InputInformation.TransformationMatrix;
            if (m_CloudProcessingInfo[appliedTransformIndex].AppliedTransform != null)
                transform = m_CloudProcessingInfo[appliedTransformIndex].AppliedTransform * transform;

            // At identity, no points are looped over and no message is printed.
            if (!transform.Equals(Transformations.IdentityTransform))
            {
                m_ProgressUpdate?.Invoke($"Transforming cloud {indexOfCloudToTransform + 1} to align with cloud {indexOfOtherCloud + 1}...");
                ApplyTransform(transform, x, y, z);
            }
        }

        /// <summary>
        /// Runs ICP using the entire point cloud to align pairs of clouds.
        /// </summary>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True if ICP calculation succeeded.</returns>
        private bool PerformICPSequenceWithEuclideanOverlap(out string errorMessage)
        {
            // final values
            m_FilteringTime = TimeSpan.Zero;
            // The times are totals over all pairs, added from each registration.
            m_ICPTime = TimeSpan.Zero;

            //Track the stored values for the target to improve the memory usage.
            double[] storedTargetXValues = null;
            double[] storedTargetYValues = null;
            double[] storedTargetZValues = null;

            for (int i = 0; i < m_CloudPairs.Count; i++)
            {
                // Do one stage of the ICP processing.
                if (!PerformICPSequenceWithEuclideanOverlap(i, 
                        ref storedTargetXValues, ref storedTargetYValues, ref storedTargetZValues,
                        out ICPRegistration.Common.Registration.ICPRegistration iCP, out errorMessage))
                    return false;

                // The second element of the pair is the cloud whose transform is updated and
                // written.
                int cloudIndex = m_CloudPairs[i].targetCloudIndex;
                double fitnessScore = iCP.RegistrationResults.FitnessScore;
                Matrix<double> transformMatrix = iCP.TransformationMatrix;
                m_FilteringTime += iCP.FilteringTime;
                m_ICPTime += iCP.ICPProcessingTime;
                // Apply transform to target.
                if (!ReportAndApplyICP(fitnessScore, transformMatrix, cloudIndex, out errorMessage))
                    return false;
            }

            // Return success.
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Runs ICP to align a pair of clouds
        /// </summary>
        /// <param name="currentCloudPairIteration">Pair iteration.</param>
        /// <param name="storedTargetXs">Stored target X values.</param>
        /// <param name="storedTargetYs">Stored target Y values.</param>
        /// <param name="storedTargetZs">Stored target Z values.</param>
        /// <param name="iCP">ICP results.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True if ICP calculation succeeded.</returns>
        private bool PerformICPSequenceWithEuclideanOverlap(int currentCloudPairIteration,
            ref double[] storedTargetXs, ref double[] storedTargetYs, ref double[] storedTargetZs,
            out ICPRegistration.Common.Registration.ICPRegistration iCP, out string errorMessage)
        {
            iCP = null;
            (int targetCounter, int movingCounter) = m_CloudPairs[currentCloudPairIteration];
            m_ProgressUpdate?.Invoke($"Aligning cloud {movingCounter + 1} to {targetCounter + 1}...");
            DateTime start = DateTime.Now;
            m_LasFileReadStopwatch.Start();
            double[] cloudToAlignXValues;
            double[] cloudToAlignYValues;
            double[] cloudToAlignZValues;
            // Stored points were already transformed when they were kept, so the target transform
            // is not applied to them again.
            if (storedTargetXs != null)
            {
                m_ProgressUpdate?.Invoke($"Using previously loaded points for target cloud {targetCounter + 1}...");
                cloudToAlignXValues = storedTargetXs;
                cloudToAlignYValues = storedTargetYs;
                cloudToAlignZValues = storedTargetZs;

                // The stored points are only valid for this alignment.
                storedTargetXs = null;
                storedTargetYs = null;
                storedTargetZs = null;
            }
            else
            {
                m_ProgressUpdate?.Invoke($"Reading all points of cloud {targetCounter + 1}...");
                if (!LASZFileReadWrite.ReadLASZFile(m_CloudProcessingInfo[targetCounter].InputInformation.
                        CloudInPath, out cloudToAlignXValues, out cloudToAlignYValues, out cloudToAlignZValues, out laszip_header _, out errorMessage))
                    return false;
                m_LasFileReadStopwatch.Stop();
                m_ProgressUpdate?.Invoke(start.FormatProcessingTime("Target points read in "));


                //Transform the points
                TransformTargetCloud(targetCounter, movingCounter, cloudToAlignXValues, cloudToAlignYValues, cloudToAlignZValues);
            }
            //Read in points in order from cloud to rotate.
            m_ProgressUpdate?.Invoke($"Reading all points of cloud {movingCounter + 1}...");
            start = DateTime.Now;
            m_LasFileReadStopwatch.Start();
            if (!LASZFileReadWrite.ReadLASZFile(m_CloudProcessingInfo[movingCounter].InputInformation.CloudInPath, 
                    out double[] cloudPoinsToXValues, out double[] cloudPoinsToYValues, out double[] cloudPoinsToZValues, out laszip_header _,
                    out errorMessage))
                return false;
            m_ProgressUpdate?.Invoke(start.FormatProcessingTime("All points of cloud to align read in "));
            m_LasFileReadStopwatch.Stop();

            //Transform the points
            TransformMovingCloud(targetCounter, movingCounter, cloudPoinsToXValues, cloudPoinsToYValues, cloudPoinsToZValues);

            // Set the options for the ICP registration class.
            iCP = new ICPRegistration.Common.Registration.ICPRegistration(m_ICPOptions, m_ProgressUpdate)
            {
                FinalOverlapPercentage = m_FinalOverlapPercentage,
                ComparisonDownsamplingPointCount = m_DownsamplingPointCount,
                ReferenceDownsamplingPointCount = m_DownsamplingPointCount,
                OccupiedVoxelThreshold = m_PopulatedThreshold,
                FinalOverlapPercentageRepresentsVoxels = false,
                FinalOverlapVoxelSize = m_VoxelSize
            };

            // Per-pair overlap percentages are used only when no fixed final overlap was given.
            if (m_CloudProcessingInfo[targetCounter].TargetOverlapPercentage != null && m_FinalOverlapPercentage < 0)
                iCP.ReferenceFinalOverlapPercentage = m_CloudProcessingInfo[targetCounter].TargetOverlapPercentage[movingCounter];
            if (m_CloudProcessingInfo[targetCounter].MovingOverlapPercentage != null && m_FinalOverlapPercentage < 0)
                iCP.ComparisonFinalOverlapPercentage = m_CloudProcessingInfo[targetCounter].MovingOverlapPercentage[movingCounter];


            // Run the ICP.
            // At this stage, all ICP options will have been determined.
            m_ProgressUpdate?.Invoke($"Running registration on clouds {movingCounter + 1} and {targetCounter + 1}...");
            // The two separate overlap values are reported whenever they, and not a fixed
            // percentage, drive the registration.
            if (m_UseVoxelOverlap || m_FinalOverlapPercentage < 0)
            {
                //Show the reference and comparison overlap values.
                m_ProgressUpdate?.Invoke($"Reference Final Overlap Percentage: {iCP.ReferenceFinalOverlapPercentage:F1}%");
                m_ProgressUpdate?.Invoke($"Comparison Final Overlap Percentage: {iCP.ComparisonFinalOverlapPercentage:F1}%");
            }
            else
                m_ProgressUpdate?.Invoke($"Final Overlap Percentage: {m_FinalOverlapPercentage}%");

            //If this cloud is being used again, store the points expensive points.
            if (currentCloudPairIteration + 1 < m_CloudPairs.Count)
            {
                if (m_CloudPairs[currentCloudPairIteration].movingCloudIndex == m_CloudPairs[currentCloudPairIteration + 1].movingCloudIndex)
                {
                    start = DateTime.Now;
                    // The copies are taken before Register, which receives the arrays by ref.
                    storedTargetXs = cloudToAlignXValues.BlockCopyArray();
                    storedTargetYs = cloudToAlignYValues.BlockCopyArray();
                    storedTargetZs = cloudToAlignZValues.BlockCopyArray();
                    m_ProgressUpdate?.Invoke(start.FormatProcessingTime($"Points stored for next alignment in "));
                }
                else if (m_CloudPairs[currentCloudPairIteration].targetCloudIndex == m_CloudPairs[currentCloudPairIteration + 1].movingCloudIndex)
                {
                    start = DateTime.Now;
                    storedTargetXs = cloudPoinsToXValues.BlockCopyArray();
                    storedTargetYs = cloudPoinsToYValues.BlockCopyArray();
                    storedTargetZs = cloudPoinsToZValues.BlockCopyArray();
                    m_ProgressUpdate?.Invoke(start.FormatProcessingTime($"Points stored for next alignment in "));
                }
            }

            if (!iCP.Register(ref cloudToAlignXValues, ref cloudToAlignYValues, ref cloudToAlignZValues,
                    ref cloudPoinsToXValues, ref cloudPoinsToYValues, ref cloudPoinsToZValues, out errorMessage))
                return false;
            return true;
        }

        /// <summary>
        /// Extracts the fullscore and transformation and applies them to the cloud being aligned.
        /// </summary>
        /// <param name="fitnessScore">Fitness score of ICP alignment.</param>
        /// <param name="iCPMatrix">Transformation matrix for ICP alignment.</param>
        /// <param name="cloudIndex">Index of the cloud being aligned.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True if the operation succeeded.</returns>
        private bool ReportAndApplyICP(double fitnessScore, Matrix<double> iCPMatrix, int cloudIndex, out string errorMessage)
        {
            //Keep track of fitness scores
            m_FitnessScores.Add(fitnessScore);

            //Display the transformation matrix found by ICP
            Transformations.DisplayTransformationMatrix(iCPMatrix, m_ProgressUpdate, "{0: 0.00000;-0.00000} {1: 0.00000;-0.00000} {2: 0.00000;-0.00000}  {3: 0.00000;-0.00000}", "Fine");

            //Apply the rotation found by ICP to the source cloud.
            m_CloudProcessingInfo[cloudIndex].AddTransform(m_TranslationFromOrigin * iCPMatrix * m_TranslationToOrigin);

            //Read the points from the source cloud, apply the transformation parameters and write the cloud to disk.
            DateTime start = DateTime.Now;
            Matrix<double> transformToApply = Transformations.IdentityTransform;
            if (m_CloudProcessingInfo[cloudIndex].InputInformation.TransformationMatrix != null)
                transformToApply = m_CloudProcessingInfo[cloudIndex].InputInformation.TransformationMatrix;
            // AppliedTransform was just set by AddTransform, so it is never null at this point.
            transformToApply = m_CloudProcessingInfo[cloudIndex].AppliedTransform * transformToApply;

            // Display the results of transform adjustments for debugging purposes.
            Transformations.DisplayTransformationMatrix(transformToApply, m_ProgressUpdate, "{0: 0.00000;-0.00000} {1: 0.00000;-0.00000} {2: 0.00000;-0.00000}  {3: 0.00000;-0.00000}", "Final");

            if (!FolderUtilities.CreateFolderForFile(m_CloudProcessingInfo[cloudIndex].InputInformation.CloudOutPath, "transformed point cloud", out errorMessage))
                return false;
            m_ProgressUpdate?.Invoke($"Applying the transform and writing aligned cloud {cloudIndex + 1}...");
            // The output is always produced from the original input, with the full composed
            // transform. Earlier point arrays are not written.
            if (!LASZFileReadWrite.ReadTransformAndWritePointsToLASZFile(m_CloudProcessingInfo[cloudIndex].InputInformation.CloudInPath, m_CloudProcessingInfo[cloudIndex].InputInformation.CloudOutPath, transformToApply, out errorMessage, m_ProgressUpdate))
                return false;
            m_ProgressUpdate?.Invoke(start.FormatProcessingTime("Points read, transformed and written in"));

            //Afterwards output any other files which were associated with this cloud.
            if (!AlignAndWriteAnyOtherOutputs(m_CloudProcessingInfo[cloudIndex].InputInformation.FilesToTransform, transformToApply, out errorMessage))
                return false;

            // Add this break line to make it clear there is a break in the processing list.
            m_ProgressUpdate?.Invoke("");

            return true;
        }

        /// <summary>
        /// Downsamples a point cloud using normal space sampling.
        /// </summary>
        /// <param name="inputXs">Input X points.</param>
        /// <param name="inputYs">Input Y points.</param>
        /// <param name="inputZs">Input Z points.</param>
        /// <param name="sampleSize">Number of points to sample.</param>
        /// <param name="outputXs">Output X points.</param>
        /// <param name="outputYs">Output Y points.</param>
        /// <param name="outputZs">Output Z points.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <param name="description">Input description</param>
        /// <returns>True if filter applied.</returns>
        private bool NormalSpaceSamplingFilter(
            double[] inputXs, double[] inputYs, double[] inputZs, int sampleSize,
            out double[] outputXs, out double[] outputYs, out double[] outputZs, out string errorMessage,
            string description = "")
        {
            errorMessage = "";
            outputXs = null;
            outputYs = null;
            outputZs = null;
            if (!string.IsNullOrWhiteSpace(description))
                description = $" \"{description}\"";
            if (inputXs == null || inputYs == null || inputZs == null)
            {
                errorMessage = $"Input arrays for the{description} cloud are empty.";
                return false;
            }
            // All three coordinate arrays must have the same length, because indices are shared
            // between them.
            if (inputXs.Length != inputYs.Length || inputXs.Length != inputZs.Length)
            {
                errorMessage = $"Input arrays for the{description} cloud are different lengths.";
                return false;
            }

            //No need to do anything.
            if (inputXs.Length <= sampleSize)
            {
                outputXs = inputXs;
                outputYs = inputYs;
                outputZs = inputZs;
                return true;
            }

            DateTime start = DateTime.Now;
            m_ProgressUpdate?.Invoke($"Starting filtering{description} to {sampleSize:n0} samples....");

            // Normals come from the 7 nearest neighbours, with no fixed radius, and are binned 10
            // by 10 by 10.
            NormalSpaceSamplingFilterWrapper normalSpaceSamplingFilter = new(sampleSize)
            {
                SearchRadius = 0.0,
                KNearestNeighbours = 7,
                BinsX = 10,
                BinsY = 10,
                BinsZ = 10
            };

            int[] indices = null;
            int indexCount = 0;
            // The filter returns indices into the input. Only the first indexCount entries are
            // valid.
            if (!normalSpaceSamplingFilter.ApplyFilter(inputXs, inputYs,
                    inputZs, null, null, ref indices, ref indexCount, ref errorMessage))
            {
                m_ProgressUpdate?.Invoke("Non-uniform space sampling failed.");
                return false;
            }

            // Copy the data to the output arrays.
            outputXs = new double[indexCount];
            outputYs = new double[indexCount];
            outputZs = new double[indexCount];
            for (int i = 0; i < indexCount; i++)
            {
                outputXs[i] = inputXs[indices[i]];
                outputYs[i] = inputYs[indices[i]];
                outputZs[i] = inputZs[indices[i]];
            }

            m_ProgressUpdate?.Invoke(start.FormatProcessingTime("Non-uniform space sampling completed in"));
            return true;
        }

        /// <summary>
        /// Aligns other outputs like trajectory and writes them out.
        /// </summary>
        /// <param name="filesToTransform">Files to transform.</param>
        /// <param name="transformation">Transformation to apply.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        /// <returns>True, if the operation is successful.</returns>
        private bool AlignAndWriteAnyOtherOutputs(List<FilePair> filesToTransform, Matrix<double> transformation, out string errorMessage)
        {
            errorMessage = "";
            if (filesToTransform.IsNullOrEmpty())
                return true;
            foreach (FilePair filesToTransfom in filesToTransform)
            {
                // Code to align trajectory.
                if (TrajectoryFileUtilities.IsAValidTrajectoryFile(filesToTransfom.InputFilePath))
                    if (!AlignAndWriteTrajectory(filesToTransfom.InputFilePath, filesToTransfom.OutputFilePath, transformation, out errorMessage))
                        return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the transform to a trajectory file.
        /// Presumes output isn't null or empty.
        /// </summary>
        /// <param name="inputFilePath">Input file path.</param>
        /// <param name="outputFilePath">Output file path.</param>
        /// <param name="transformToApply">Transform to apply.</param>
        /// <param name="errorMessage">The description of what went wrong.</param>
        private bool AlignAndWriteTrajectory(string inputFilePath, string outputFilePath, Matrix<double> transformToApply, out string errorMessage)
        {
            errorMessage = "";
            // A missing output path gives false with an empty message.
            if (string.IsNullOrEmpty(outputFilePath))
                return false;

            if (!string.IsNullOrEmpty(outputFilePath))
            {
                if (!FolderUtilities.CreateFolderForFile(outputFilePath, "output trajectory", out errorMessage))
                    return false;
                // The handler is chosen from the input file. An unknown format is reported as an
                // error.
                var trajFileHander = TrajFileHandlerFactory.CreateTrajFileHandler(inputFilePath);
                if (trajFileHander == null)
                {
                    errorMessage = "Unrecognised trajectory file format.";
                    return false;
                }
                if (!trajFileHander.ReadTransformAndWriteTrajectory(inputFilePath, outputFilePath, transformToApply, out errorMessage))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Displays any messages with a border in a standardised way for console apps.
        /// </summary>
        /// <param name="message">Border message.</param>
        private void ProgressWithBorder(string message)
        {
            //Message can't be shorter than 100 for this heading as the headings become too hard to read. 
            int totalLength = Math.Max(100, message.Length);
            const int outerBorderMinWidth = 3;
            const int innerBorderMinWidth = 3;
            int lStar = innerBorderMinWidth;
            int rStar = innerBorderMinWidth;
            int borderLength = totalLength + 2 * outerBorderMinWidth + 2 * lStar + rStar;
            string topAndBottomBorder = new('*', borderLength);
            string outerBorder = new('*', outerBorderMinWidth);
            //If we have space in the middle, evenly distribute it.
            int remainingWidth = borderLength - message.Length - 2 * outerBorderMinWidth - lStar - rStar;
            if (remainingWidth > 0)
            {
                // Any odd remainder goes to the right-hand padding.
                lStar += remainingWidth / 2;
                rStar += remainingWidth - remainingWidth / 2;
            }
            //Output message.
            m_ProgressUpdate?.Invoke(topAndBottomBorder);
            m_ProgressUpdate?.Invoke($"{outerBorder}{new string(' ', lStar)}{message}{new string(' ', rStar)}{outerBorder}");
            m_ProgressUpdate?.Invoke(topAndBottomBorder);
        }

        /// <summary>
        /// Output some final timing information.
        /// </summary>
        private void FinalReport()
        {
            for (int i = 0; i < m_CloudPairs.Count; i++)
            {
                // Fitness scores are added in pair order, so index i matches pair i.
                m_ProgressUpdate?.Invoke($"ICP fitness score for merging {m_CloudPairs[i].targetCloudIndex + 1} on to {m_CloudPairs[i].movingCloudIndex + 1} = {m_FitnessScores[i]:f2}");
            }
            m_ProgressUpdate?.Invoke("");

            m_ProgressUpdate?.Invoke(m_LasFileReadStopwatch.Elapsed.FormatProcessingTime("LAS read/write time"));
            m_ProgressUpdate?.Invoke(m_VoxelCreationStopwatch.Elapsed.FormatProcessingTime("Voxel creation time"));
            m_ProgressUpdate?.Invoke(m_VoxelComparisonStopwatch.Elapsed.FormatProcessingTime("Voxel comparison time"));
            m_ProgressUpdate?.Invoke(m_FilteringTime.FormatProcessingTime("Filtering time"));
            m_ProgressUpdate?.Invoke(m_TransformingStopwatch.Elapsed.FormatProcessingTime("Transforming time"));
            m_ProgressUpdate?.Invoke(m_ICPTime.FormatProcessingTime("ICP calculation time"));
            m_ProgressUpdate?.Invoke("");
            // The total covers the time from the start of AlignClouds, including reading and
            // writing files.
            m_ProgressUpdate?.Invoke(m_OverallStartTime.FormatProcessingTime("Total Processing Time"));
            m_ProgressUpdate?.Invoke("");
            m_ProgressUpdate?.Invoke("Alignment complete.");
        }
    }
}
