/*
 * Smooths a LAS/LAZ point cloud with an MLS filter and writes the kept points, with their moved
 * coordinates, to a new file. Run reads the coordinates, makes every point active and runs base
 * processing. The FindRetainedIndices override sorts active points along the widest axis, cuts
 * them into large overlapping blocks and smooths up to two blocks at once in memory.
 * SmoothCloudData does the same along x through BlockFile temporary files, one block at a time.
 * Both passes centre coordinates on the bounding-box midpoint before filtering, add it back
 * afterwards and keep only each block's core results.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PCL;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.Tools.CloudSmoother.Common
{
    public class CloudSmootherProcessor : LicensedClassifier<PointCloudData>
    {
        private readonly CloudSmootherSettings m_CloudSmootherSettings;
        /// <summary>
        /// Holds a single element, left at the enum's default value.
        /// </summary>
        public static readonly LasPointDataTypes[] RequiredDataTypes = new LasPointDataTypes[1];

        /// <summary>
        /// One buffered block kept on disk as fixed-size binary records of 32 bytes per point: an
        /// int x-order position, an int slot in the compacted active-then-excluded arrays, then x,
        /// y and z doubles. The file has no header, so the record count and core range live only in
        /// this object, and ReadBlockFile depends on them matching the last write.
        /// </summary>
        private class BlockFile
        {
            public string FilePath { get; }
            /// <summary>
            /// The unbuffered start and end give the block's core as a half-open range of x-order
            /// positions; records outside it are buffer points that a neighbouring block owns.
            /// </summary>
            public int UnbufferedStartIndexInclusive { get; private set; }
            public int UnbufferedEndIndexExclusive { get; private set; }
            public int BufferedPointCount { get; private set; }

            public BlockFile(string filePath)
            {
                FilePath = filePath;
            }

            /// <summary>
            /// Rewrites the block from arrays already in block order, as after smoothing: element i
            /// of each array forms one record, and bufferedPointCount sets how many are written, so
            /// a smaller retained count shrinks the file. FileMode.Create truncates earlier
            /// contents. An I/O exception returns false with a message, and the properties are
            /// already updated by then.
            /// </summary>
            public bool WriteBlockFile(int[] blockIndicesFromXOrdering, int[] blockIndicesFromOriginalOrdering, double[] xBlockXOrderedValues, double[] yBlockXOrderedValues, double[] zBlockXOrderedValues, int unbufferedStartIndexInclusive, int unbufferedEndIndexExclusive, int bufferedPointCount, out string errorMessage)
            {
                errorMessage = string.Empty;
                UnbufferedStartIndexInclusive = unbufferedStartIndexInclusive;
                UnbufferedEndIndexExclusive = unbufferedEndIndexExclusive;
                BufferedPointCount = bufferedPointCount;
                try
                {
                    using (var fileStream = File.Open(FilePath, FileMode.Create))
                    using (var binaryWriter = new BinaryWriter(fileStream, Encoding.UTF8, false))
                    {
                        for (int i = 0; i < BufferedPointCount; i++)
                        {
                            var indexFromXOrdering = blockIndicesFromXOrdering[i];
                            var originalIndex = blockIndicesFromOriginalOrdering[i];
                            binaryWriter.Write(indexFromXOrdering);
                            binaryWriter.Write(originalIndex);
                            binaryWriter.Write(xBlockXOrderedValues[i]);
                            binaryWriter.Write(yBlockXOrderedValues[i]);
                            binaryWriter.Write(zBlockXOrderedValues[i]);
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMessage = "Block file write error: " + e.Message;
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Writes the buffered range [bufferedStart, bufferedEnd) of x-order positions, looking
            /// each position up in xOrderedIndices to find the point's slot and coordinates. For
            /// example, start 10 and end 13 write positions 10, 11 and 12 and set
            /// BufferedPointCount to 3.
            /// </summary>
            public bool WriteBlockFile(int[] xOrderedIndices, double[] xValues, double[] yValues, double[] zValues, int bufferedStartIndexInclusive, int bufferedEndIndexExclusive, int unbufferedStartIndexInclusive, int unbufferedEndIndexExclusive, out string errorMessage)
            {
                errorMessage = string.Empty;
                UnbufferedStartIndexInclusive = unbufferedStartIndexInclusive;
                UnbufferedEndIndexExclusive = unbufferedEndIndexExclusive;
                BufferedPointCount = bufferedEndIndexExclusive - bufferedStartIndexInclusive;
                try
                {
                    using (var fileStream = File.Open(FilePath, FileMode.Create))
                    using (var binaryWriter = new BinaryWriter(fileStream, Encoding.UTF8, false))
                    {
                        for (int i = 0; i < BufferedPointCount; i++)
                        {
                            var indexFromXOrdering = bufferedStartIndexInclusive + i;
                            var index = xOrderedIndices[indexFromXOrdering];
                            binaryWriter.Write(indexFromXOrdering);
                            binaryWriter.Write(index);
                            binaryWriter.Write(xValues[index]);
                            binaryWriter.Write(yValues[index]);
                            binaryWriter.Write(zValues[index]);
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMessage = "Block file write error: " + e.Message;
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Reads BufferedPointCount records back in write order into freshly sized arrays. A
            /// file holding fewer records makes ReadInt32 or ReadDouble throw, which is returned as
            /// false with the message; the out arrays are still allocated in that case.
            /// </summary>
            public bool ReadBlockFile(out int[] blockIndicesFromXOrdering, out int[] blockIndicesFromOriginalOrdering, out double[] xBlockXOrderedValues, out double[] yBlockXOrderedValues, out double[] zBlockXOrderedValues, out string errorMessage)
            {
                blockIndicesFromXOrdering = new int[BufferedPointCount];
                blockIndicesFromOriginalOrdering = new int[BufferedPointCount];
                xBlockXOrderedValues = new double[BufferedPointCount];
                yBlockXOrderedValues = new double[BufferedPointCount];
                zBlockXOrderedValues = new double[BufferedPointCount];
                errorMessage = string.Empty;
                try
                {
                    using (var fileStream = File.Open(FilePath, FileMode.Open))
                    using (var binaryReader = new BinaryReader(fileStream, Encoding.UTF8, false))
                    {
                        for (int i = 0; i < BufferedPointCount; i++)
                        {
                            blockIndicesFromXOrdering[i] = binaryReader.ReadInt32();
                            blockIndicesFromOriginalOrdering[i] = binaryReader.ReadInt32();
                            xBlockXOrderedValues[i] = binaryReader.ReadDouble();
                            yBlockXOrderedValues[i] = binaryReader.ReadDouble();
                            zBlockXOrderedValues[i] = binaryReader.ReadDouble();
                        }
                    }
                }
                catch (Exception e)
                {
                    errorMessage = "Block file read error: " + e.Message;
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Used by CreateCloudSmoother: takes pipeline-parsed parameters but starts from default
        /// settings, whose input and output paths are empty strings.
        /// </summary>
        private CloudSmootherProcessor(ClassifierParameters classifierParameters,
            Logger logger) : base(new CloudSmootherToolInfo(), classifierParameters, logger)
        {
            m_CloudSmootherSettings = new CloudSmootherSettings();
        }

        /// <summary>
        /// The smoother as the cloud smoother tool runs it, on the files its settings name, with
        /// the default classifier parameters (rejected points removed).
        /// </summary>
        public CloudSmootherProcessor(CloudSmootherSettings cloudSmootherSettings, Logger logger)
            : base(new CloudSmootherToolInfo(), new ClassifierParameters(), logger)
        {
            m_CloudSmootherSettings = cloudSmootherSettings;
        }

        /// <summary>
        /// Reads every point of the input file, smooths them and writes the points kept, with
        /// their smoothed coordinates, to the output file. The caller has checked the licence.
        /// </summary>
        public bool Run(out string errorMessage)
        {
            m_Logger?.Info("Reading point cloud data...");
            // The reader's fourth output is discarded; only the coordinates take part in
            // smoothing.
            if (!LASZFileReadWrite.ReadLASZFile(m_CloudSmootherSettings.LaszFileInPath, out var xValues, out var yValues, out var zValues, out _, out errorMessage))
            {
                return false;
            }

            // Guarded here because the smoothing pass reads ActiveIndices[0] and takes minima and
            // maxima, which need at least one point.
            if (xValues.Length < 1)
            {
                errorMessage = "No data points in point cloud file.";
                return false;
            }

            var cloudPoints = new PointCloudData { XValues = xValues, YValues = yValues, ZValues = zValues };
            var pointCount = xValues.Length;
            // Starts with every point active in file order and none excluded, with a zeroed byte
            // per point, so smoothing considers the whole cloud.
            SetClassifier(new Classifier(new byte[pointCount], Enumerable.Range(0, pointCount).ToArray(), pointCount, new int[0], 0));
            // One flag per point, set by the smoothing pass for each point whose smoothed
            // coordinates were written back.
            InterpolatedData = new bool[pointCount];

            if (!DoProcessing(ref cloudPoints, out errorMessage))
            {
                return false;
            }

            // The smoothing pass reorders ActiveIndices along its sort axis, so the active indices
            // are sorted back into ascending file order before writing.
            var indicesToWrite = m_Classifier.ActiveIndices.Take(m_Classifier.ActiveIndicesCount).OrderBy(i => i).ToArray();
            // The extents are taken after processing, so they cover the coordinates as smoothing
            // left them.
            var extents = ThreeDRange.Create(cloudPoints.XValues, cloudPoints.YValues, cloudPoints.ZValues);
            m_Logger?.Info("Writing smoothed point cloud data...");
            return LASZFileReadWrite.ReadWriteModifiedPointsToLASZFile(m_CloudSmootherSettings.LaszFileInPath, m_CloudSmootherSettings.LaszFileOutPath,
                cloudPoints, extents, indicesToWrite, ref errorMessage, true, m_Logger == null ? null : new Action<string>(m_Logger.Info));
        }

        /// <summary>
        /// Returns null instead of throwing when the parameter dictionary fails parsing.
        /// </summary>
        public static CloudSmootherProcessor CreateCloudSmoother(
            Dictionary<string, string> parameterDefinitions,
            Logger logger)
        {
            if (!GetParametersFromPipelineStrings(parameterDefinitions, out var classifierParameters))
            {
                return null;
            }

            return new CloudSmootherProcessor(classifierParameters, logger);
        }

        /// <summary>
        /// Runs the same parsing as CreateCloudSmoother but keeps only the success flag, so a
        /// pipeline can check its strings without building a processor.
        /// </summary>
        public static bool CloudSmootherParameterVerification(Dictionary<string, string> parameterPairs)
        {
            return GetParametersFromPipelineStrings(parameterPairs, out var classifierParameters);
        }

        /// <summary>
        /// Starts from default ClassifierParameters and applies each pair in dictionary order. A
        /// null dictionary, any pair with an empty key or value, or any pair that
        /// SetParameterFromFileStrings rejects returns false at once. An empty dictionary succeeds
        /// with all defaults. Each setter's update message is ignored.
        /// </summary>
        private static bool GetParametersFromPipelineStrings(Dictionary<string, string> parameterPairs, out ClassifierParameters classifierParameters)
        {
            string updateMessage;
            classifierParameters = new ClassifierParameters();
            if (parameterPairs == null)
            {
                return false;
            }

            foreach (var parameterPair in parameterPairs)
            {
                if (string.IsNullOrEmpty(parameterPair.Key) || string.IsNullOrEmpty(parameterPair.Value))
                {
                    return false;
                }

                if (!classifierParameters.SetParameterFromFileStrings(parameterPair, out updateMessage))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies active points, then excluded ones, into compact arrays, orders their positions by
        /// x, centres them and writes ceil(n / ApproximatePointGroupSize) block files. Each file
        /// holds a core slice of the x ordering, plus neighbours within
        /// MaxNearestNeighbourSearchRadius in x on each side, so the filter sees full
        /// neighbourhoods at the core edges.
        /// </summary>
        private bool SplitCloudIntoBlockFiles(
            PointCloudData cloudPoints,
            out int originalPointCount,
            out string temporaryBlockStorageDirectory,
            out List<BlockFile> blockFiles,
            out double centredX,
            out double centredY,
            out double centredZ,
            out string errorMessage)
        {
            originalPointCount = default;
            // The folder name carries the current Unix time in milliseconds, giving each run its
            // own folder under the local application data Temp folder.
            temporaryBlockStorageDirectory =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp",
            $"Temp-Block-Storage-{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}");
            blockFiles = new List<BlockFile>();
            centredX = 0;
            centredY = 0;
            centredZ = 0;
            var numberOfBlocks = 0;
            // Collects, runs finalizers, then collects what they released, to free memory before
            // the large copies below.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            var activeIndices = m_Classifier.ActiveIndices[..m_Classifier.ActiveIndicesCount].ToArray();
            var excludedIndices = m_Classifier.ExcludedIndices[..m_Classifier.ExcludedIndicesCount].ToArray();
            // Position k in the compact arrays is point cloudDataIndices[k]. Active points come
            // first, and SmoothCloudData relies on this when it maps positions below
            // ActiveIndicesCount back through ActiveIndices.
            var cloudDataIndices = activeIndices.Concat(excludedIndices).ToArray();
            var xValues = new double[cloudDataIndices.Length];
            var yValues = new double[cloudDataIndices.Length];
            var zValues = new double[cloudDataIndices.Length];
            for (var i = 0; i < cloudDataIndices.Length; i++)
            {
                xValues[i] = cloudPoints.XValues[cloudDataIndices[i]];
                yValues[i] = cloudPoints.YValues[cloudDataIndices[i]];
                zValues[i] = cloudPoints.ZValues[cloudDataIndices[i]];
            }
            var ordering = new List<int>();
            // indicesOrderedByXValue[p] is the compact position of the p-th smallest x; every
            // block range below is a range of p.
            ordering.AddRange(Enumerable.Range(0, xValues.Length)
                .OrderBy(i => xValues[i]));
            var indicesOrderedByXValue = ordering.ToArray();
            originalPointCount = xValues.Length;
            var minX = xValues.Min();
            var maxX = xValues.Max();
            // Centres each axis on the midpoint of its range. For example, x from 100 to 300 gives
            // centredX 200 and values from -100 to 100; SmoothCloudData adds the centre back
            // afterwards.
            centredX = (maxX + minX) / 2;
            var minY = yValues.Min();
            var maxY = yValues.Max();
            centredY = (maxY + minY) / 2;
            var minZ = zValues.Min();
            var maxZ = zValues.Max();
            centredZ = (maxZ + minZ) / 2;
            for (var i = 0; i < originalPointCount; i++)
            {
                xValues[i] -= centredX;
                yValues[i] -= centredY;
                zValues[i] -= centredZ;
            }

            // A leftover folder with the same name is removed first, so no stale block files
            // remain.
            if (Directory.Exists(temporaryBlockStorageDirectory))
            {
                try
                {
                    Directory.Delete(temporaryBlockStorageDirectory, true); //This should delete all the files and subdirectories
                }
                catch (Exception e)
                {
                    errorMessage = "Directory deletion error: " + e.Message;
                    return false;
                }
            }

            if (!FolderUtilities.CreateFolder(temporaryBlockStorageDirectory, out errorMessage))
            {
                return false;
            }

            // Example: 60,000,000 points with a group size of 25,000,000 give ceil(2.4) = 3
            // blocks.
            numberOfBlocks =
                (int)Math.Ceiling((double)indicesOrderedByXValue.Length / (double)CloudSmootherSettings.ApproximatePointGroupSize);

            //for processing per block
            for (var blocksProcessed = 0; blocksProcessed < numberOfBlocks; blocksProcessed++)
            {
                int bufferedStartIndex;
                int bufferedStartIndexInclusive;
                int bufferedEndIndexInclusive;

                if (blocksProcessed == 0)
                {
                    bufferedStartIndex = 0;

                    bufferedStartIndexInclusive = 0;
                }
                else
                {
                    // The core starts at floor(b * n / blocks), so with n = 60,000,000 and 3
                    // blocks, block 1 starts at 20,000,000. The walk moves back to the first
                    // position whose x lies at most the search radius below the core's first x,
                    // and includes that position. Bounding the limit by the smallest x stops the
                    // walk at position 0.
                    bufferedStartIndex = (int)Math.Floor(blocksProcessed * ((double)indicesOrderedByXValue.Length / (double)numberOfBlocks));
                    var neighbourhoodXLimit = Math.Max(xValues[indicesOrderedByXValue[bufferedStartIndex]] - CloudSmootherSettings.MaxNearestNeighbourSearchRadius,
                        xValues[indicesOrderedByXValue.First()]);
                    bufferedStartIndexInclusive = bufferedStartIndex;
                    while (xValues[indicesOrderedByXValue[bufferedStartIndexInclusive]] > neighbourhoodXLimit)
                    {
                        bufferedStartIndexInclusive -= 1;
                    }
                }

                int bufferedEndIndex;
                if (blocksProcessed == numberOfBlocks - 1)
                {
                    bufferedEndIndex = indicesOrderedByXValue.Length;

                    bufferedEndIndexInclusive = indicesOrderedByXValue.Length;
                }
                else
                {
                    // The core ends just before floor((b + 1) * n / blocks), which is the next
                    // block's first position. The walk moves forward until x reaches that
                    // position's x plus the radius, capped near the largest x, and the stopping
                    // position becomes the exclusive end of the buffered range.
                    bufferedEndIndex = (int)Math.Floor((blocksProcessed + 1) * ((double)indicesOrderedByXValue.Length / (double)numberOfBlocks));
                    var neighbourhoodXLimit = Math.Min(xValues[indicesOrderedByXValue[bufferedEndIndex]] + CloudSmootherSettings.MaxNearestNeighbourSearchRadius,
                        xValues[indicesOrderedByXValue.Last()] + double.Epsilon);
                    bufferedEndIndexInclusive = bufferedEndIndex;
                    while (xValues[indicesOrderedByXValue[bufferedEndIndexInclusive]] < neighbourhoodXLimit)
                    {
                        bufferedEndIndexInclusive += 1;
                    }
                }

                var filePath = Path.Combine(temporaryBlockStorageDirectory, $"block_{blocksProcessed}.txt");
                blockFiles.Add(new BlockFile(filePath));
                // Only the buffered range is written; the core range [bufferedStartIndex,
                // bufferedEndIndex) is stored for ReadPointsIntoBuffers.
                if (!blockFiles.Last().WriteBlockFile(indicesOrderedByXValue, xValues, yValues, zValues,
                        bufferedStartIndexInclusive, bufferedEndIndexInclusive, bufferedStartIndex, bufferedEndIndex, out errorMessage))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Processes blocks one at a time to bound memory: each block is read, smoothed, reduced to
        /// its retained records and written back over its own file. The list itself is not
        /// replaced; only the files and each BlockFile's BufferedPointCount change.
        /// </summary>
        private bool SmoothPointsInBlockFiles(ref List<BlockFile> blockFiles, out string errorMessage)
        {
            errorMessage = string.Empty;

            for (var blocksProcessed = 0; blocksProcessed < blockFiles.Count; blocksProcessed++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                if (!blockFiles[blocksProcessed].ReadBlockFile(out var blockIndicesFromXOrdering, out var blockIndicesFromOriginalOrdering, out var xValues, out var yValues,
                    out var zValues, out errorMessage))
                {
                    return false;
                }

                // The radius depends on the block's x span in centred units: under 2 gives 0.01,
                // under 5 gives 0.02, and anything else gives 0.03. A block spanning 3.5 in x uses
                // 0.02.
                var minX = xValues.Min();
                var maxX = xValues.Max();
                var maxRange = maxX - minX;
                double searchRadius;
                if (maxRange < 2)
                {
                    searchRadius = CloudSmootherSettings.MinNearestNeighbourSearchRadius;
                }
                else if (maxRange < 5)
                {
                    searchRadius = CloudSmootherSettings.MidNearestNeighbourSearchRadius;
                }
                else
                {
                    searchRadius = CloudSmootherSettings.MaxNearestNeighbourSearchRadius;
                }

                //Smooth points and return indices of points to retain
                //All this function does is run the C wrapper and returns the data 
                SmoothPoints(ref xValues, ref yValues, ref zValues, searchRadius, out var indices);

                // The filter output is read as compacted: element i of the coordinate arrays
                // belongs to block record indices[i], so both index arrays are reduced through
                // indices to stay aligned. For example, indices {0, 2, 5} keep the first, third
                // and sixth records.
                blockIndicesFromXOrdering = indices.Select(i => blockIndicesFromXOrdering[i]).ToArray();
                blockIndicesFromOriginalOrdering = indices.Select(i => blockIndicesFromOriginalOrdering[i]).ToArray();

                // The rewrite keeps the block's core range and shrinks its record count to the
                // number of retained points.
                if (!blockFiles[blocksProcessed].WriteBlockFile(blockIndicesFromXOrdering, blockIndicesFromOriginalOrdering, xValues, yValues, zValues,
                        blockFiles[blocksProcessed].UnbufferedStartIndexInclusive, blockFiles[blocksProcessed].UnbufferedEndIndexExclusive, indices.Length, out errorMessage))
                {
                    return false;
                }
            }

            return true;
        }

        //Smooth points and return indices of points to retain
        //All this function does is run the C wrapper and returns the data 
        private void SmoothPoints(ref double[] xValues, ref double[] yValues, ref double[] zValues,
            double nearestNeighbourSearchRadius, out int[] indices)
        {
            // Passes the x array's length as the point count, so all three arrays must have that
            // length. Callers then read the ref arrays as aligned with the returned indices.
            var numberOfPoints = xValues.Length;
            MLSSmoothingFilterWrapper.ApplyMLSSmoothingFilter(ref xValues, ref yValues, ref zValues, numberOfPoints,
                nearestNeighbourSearchRadius, out indices);
        }

        /// <summary>
        /// Gathers smoothed coordinates into arrays indexed by compact slot, sized for all active
        /// and excluded points. Cores tile the x ordering without overlap, so each kept point is
        /// written once. Slots of points that no block retained stay at 0, 0, 0.
        /// </summary>
        private bool ReadPointsIntoBuffers(int originalPointCount, List<BlockFile> blockFiles, out double[] xValues, out double[] yValues, out double[] zValues,
            out string errorMessage)
        {
            xValues = new double[originalPointCount];
            yValues = new double[originalPointCount];
            zValues = new double[originalPointCount];
            errorMessage = string.Empty;

            for (var i = 0; i < blockFiles.Count; i++)
            {
                if (!blockFiles[i].ReadBlockFile(out var blockIndicesFromXOrdering, out var blockIndicesFromOriginalOrdering, out var xBlockXOrderedValues, out var yBlockXOrderedValues,
                    out var zBlockXOrderedValues, out errorMessage))
                {
                    return false;
                }

                for (var j = 0; j < blockFiles[i].BufferedPointCount; j++)
                {
                    // Buffer records are skipped, because their smoothed values belong to the
                    // block whose core contains them.
                    if ((blockIndicesFromXOrdering[j] < blockFiles[i].UnbufferedStartIndexInclusive) ||
                        (blockIndicesFromXOrdering[j] >= blockFiles[i].UnbufferedEndIndexExclusive))
                    {
                        continue;
                    }

                    xValues[blockIndicesFromOriginalOrdering[j]] = xBlockXOrderedValues[j];
                    yValues[blockIndicesFromOriginalOrdering[j]] = yBlockXOrderedValues[j];
                    zValues[blockIndicesFromOriginalOrdering[j]] = zBlockXOrderedValues[j];
                }
            }

            return true;
        }

        /// <summary>
        /// Delegates to the in-memory pass rather than to the disk-backed SmoothCloudData.
        /// </summary>
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            var success = SmoothCloudDataWithoutBlocks(ref cloudPoints, out errorMessage);

            return success;
        }

        /// <summary>
        /// Centres on the active points' bounding-box midpoint, orders active indices along the
        /// widest axis and cuts them into contiguous cores with overlapping buffers. Each block
        /// writes back only its own core's retained points, into copies of the coordinate arrays,
        /// and records their ActiveIndices positions. The pass always returns true and needs at
        /// least one active index.
        /// </summary>
        private bool SmoothCloudDataWithoutBlocks(ref PointCloudData cloudPoints, out string errorMessage)
        {
            m_Logger?.Info("Starting cloud smoothing...");

            // Seeds each minimum and maximum from the first active point, then widens them over
            // all active points.
            var testMin = cloudPoints.XValues[m_Classifier.ActiveIndices[0]];
            var testMax = testMin;
            var testMin1 = cloudPoints.YValues[m_Classifier.ActiveIndices[0]];
            var testMax1 = testMin1;
            var testMin2 = cloudPoints.ZValues[m_Classifier.ActiveIndices[0]];
            var testMax2 = testMin2;
            for (var i = 0; i < m_Classifier.ActiveIndicesCount; i++)
            {
                var x = cloudPoints.XValues[m_Classifier.ActiveIndices[i]];
                testMin = Math.Min(testMin, x);
                testMax = Math.Max(testMax, x);
                var y = cloudPoints.YValues[m_Classifier.ActiveIndices[i]];
                testMin1 = Math.Min(testMin1, y);
                testMax1 = Math.Max(testMax1, y);
                var z = cloudPoints.ZValues[m_Classifier.ActiveIndices[i]];
                testMin2 = Math.Min(testMin2, z);
                testMax2 = Math.Max(testMax2, z);
            }
            var centredX = (testMax + testMin) / 2;
            var centredY = (testMax1 + testMin1) / 2;
            var centredZ = (testMax2 + testMin2) / 2;

            var xRange = testMax - testMin;
            var yRange = testMax1 - testMin1;
            // Picks the widest axis. On a tie x wins over y, and y wins over z, because the checks
            // run in that order. A cloud 10 wide in x, 40 in y and 3 in z sorts by y.
            var maxRange = new double[]
            {
                xRange,
                yRange,
                testMax2 - testMin2
            }.Max();
            double[] sortBy = null;
            if (maxRange == xRange)
            {
                sortBy = cloudPoints.XValues;
            }
            else if (maxRange == yRange)
            {
                sortBy = cloudPoints.YValues;
            }
            else
            {
                sortBy = cloudPoints.ZValues;
            }
            //Sort the input to the correct ordering
            m_Classifier.OrderActiveIndicesByArrayValue(ref sortBy);

            // The buffer walks below compare sortBy values at neighbouring ActiveIndices
            // positions, so they depend on the active indices being in sortBy order. For example,
            // 70,000,000 active points give floor(2.8) = 2 chunks of at most 35,000,000 points
            // each, while 10,000,000 points give one block.
            var numberOfChunksDouble = (double)m_Classifier.ActiveIndicesCount / (double)CloudSmootherSettings.ApproximatePointGroupSize;
            var numberOfChunks = (int)Math.Floor(numberOfChunksDouble);
            numberOfChunks = Math.Max(numberOfChunks, 1);
            var maxPointsPerBlock = (int)(Math.Ceiling((double)m_Classifier.ActiveIndicesCount / (double)numberOfChunks));
            var pointsToProcessCount = m_Classifier.ActiveIndicesCount;
            // Keeps one flag per point even when the array was sized for a different cloud.
            if (m_InterpolatedData.Length != cloudPoints.XValues.Length)
            {
                Array.Resize(ref m_InterpolatedData, cloudPoints.XValues.Length);
            }

            var numberOfBlocks = (int)Math.Ceiling((double)pointsToProcessCount / (double)maxPointsPerBlock);
            // Blocks read their buffers from the raw arrays and write results into the clones. One
            // block's output therefore never changes another block's input, and points that no
            // block retains keep their original coordinates.
            var rawXValues = cloudPoints.XValues;
            var rawYValues = cloudPoints.YValues;
            var rawZValues = cloudPoints.ZValues;
            var xValues = (double[])rawXValues.Clone();
            var yValues = (double[])rawYValues.Clone();
            var zValues = (double[])rawZValues.Clone();
            var retainedIndicesLock = new object();

            m_IndicesToRetain = new int[m_Classifier.ActiveIndicesCount];
            // Runs at most two blocks at once, which bounds how many block copies exist together.
            Parallel.For(0, numberOfBlocks, new ParallelOptions { MaxDegreeOfParallelism = 2 }, blocksProcessed =>
            {
                // The core covers ActiveIndices positions pointsProcessed through bufferedEndIndex
                // inclusive; the last block is shorter when the count does not divide evenly.
                var pointsProcessed = blocksProcessed * maxPointsPerBlock;
                var pointsToProcess = Math.Min(maxPointsPerBlock, pointsToProcessCount - blocksProcessed * maxPointsPerBlock);
                var bufferedStartIndex = pointsProcessed;
                var bufferedEndIndex = pointsProcessed + pointsToProcess - 1;
                // Grows the buffer backwards while the candidate lies within
                // MaxNearestNeighbourSearchRadius of the core's first value; the first candidate
                // beyond it is still taken, and position 0 ends the walk. For example, a core
                // starting at 10.00, preceded by 9.99, 9.98 and 9.96, moves its start back three
                // places.
                while (!(bufferedStartIndex <= 0) && ((sortBy[m_Classifier.ActiveIndices[pointsProcessed]] - sortBy[m_Classifier.ActiveIndices[bufferedStartIndex]]) <= CloudSmootherSettings.MaxNearestNeighbourSearchRadius))
                {
                    bufferedStartIndex -= 1;
                    pointsToProcess += 1;
                }

                // Grows the buffer forward the same way from the core's last value, and stops at
                // the end of the active indices.
                while (!(bufferedStartIndex + pointsToProcess >= m_Classifier.ActiveIndicesCount) && ((sortBy[m_Classifier.ActiveIndices[bufferedStartIndex + pointsToProcess - 1]] - sortBy[m_Classifier.ActiveIndices[bufferedEndIndex]]) <= CloudSmootherSettings.MaxNearestNeighbourSearchRadius))
                {
                    pointsToProcess += 1;
                }
                var xValuesPerBlock = new double[pointsToProcess];
                var yValuesPerBlock = new double[pointsToProcess];
                var zValuesPerBlock = new double[pointsToProcess];
                // Centres on the global midpoint, so results from different blocks share one
                // offset.
                for (var i = 0; i < pointsToProcess; i++)
                {
                    var index = m_Classifier.ActiveIndices[bufferedStartIndex + i];
                    xValuesPerBlock[i] = rawXValues[index] - centredX;
                    yValuesPerBlock[i] = rawYValues[index] - centredY;
                    zValuesPerBlock[i] = rawZValues[index] - centredZ;
                }

                // Measures the block's span on the same axis the cloud was sorted by, for the
                // radius thresholds below.
                var maxRangeForBlock = 0d;
                if (maxRange == xRange)
                {
                    var blockMin = xValuesPerBlock.Min();
                    maxRangeForBlock = xValuesPerBlock.Max() - blockMin;
                }
                else if (maxRange == yRange)
                {
                    var blockMin = yValuesPerBlock.Min();
                    maxRangeForBlock = yValuesPerBlock.Max() - blockMin;
                }
                else
                {
                    var blockMin = zValuesPerBlock.Min();
                    maxRangeForBlock = zValuesPerBlock.Max() - blockMin;
                }
                // The chosen radius never exceeds MaxNearestNeighbourSearchRadius, which is how
                // far the buffers extend.
                double searchRadius;
                if (maxRangeForBlock < 2)
                {
                    searchRadius = CloudSmootherSettings.MinNearestNeighbourSearchRadius;
                }
                else if (maxRangeForBlock < 5)
                {
                    searchRadius = CloudSmootherSettings.MidNearestNeighbourSearchRadius;
                }
                else
                {
                    searchRadius = CloudSmootherSettings.MaxNearestNeighbourSearchRadius;
                }

                SmoothPoints(ref xValuesPerBlock, ref yValuesPerBlock, ref zValuesPerBlock, searchRadius, out var indices);

                //One block can have points that are outside the bounds of other chunks, which must be removed
                lock (retainedIndicesLock)
                {
                    // Serialises the write-back because m_NumberOfRetainedIndices is shared. As a
                    // result, the retained order depends on which block finishes first.
                    for (var i = 0; i < indices.Length; i++)
                    {
                        // Adding the buffered start turns a block-relative index into an
                        // ActiveIndices position, and results outside this core are dropped. For
                        // example, with buffered start 997, a core from 1000 to 1999 and
                        // indices[i] = 2, position 999 is skipped.
                        var absolutePointNumber = bufferedStartIndex + indices[i];
                        if (absolutePointNumber < pointsProcessed || absolutePointNumber > bufferedEndIndex)
                        {
                            continue;
                        }

                        var index = m_Classifier.ActiveIndices[absolutePointNumber];
                        xValues[index] = xValuesPerBlock[i] + centredX;
                        yValues[index] = yValuesPerBlock[i] + centredY;
                        zValues[index] = zValuesPerBlock[i] + centredZ;
                        // Records the position in the sorted ActiveIndices, not the original point
                        // index.
                        m_IndicesToRetain[m_NumberOfRetainedIndices] = (int)absolutePointNumber;
                        m_NumberOfRetainedIndices++;

                        m_InterpolatedData[index] = true;
                    }
                }
            });
            // The new arrays hold smoothed coordinates for retained core points and the original
            // coordinates everywhere else.
            cloudPoints.XValues = xValues;
            cloudPoints.YValues = yValues;
            cloudPoints.ZValues = zValues;
            errorMessage = "";
            return true;
        }
        /// <summary>
        /// Splits the cloud into x-ordered block files, smooths each file, reads the core results
        /// back, then removes the temporary folder. Any failing step returns its message, but a
        /// failed folder deletion only logs a warning.
        /// </summary>
        private bool SmoothCloudData(ref PointCloudData cloudPoints,
            out string errorMessage)
        {
            m_Logger?.Info("Starting cloud smoothing...");
            //Splitting the points into blocks
            if (!SplitCloudIntoBlockFiles(cloudPoints,
                    out var originalPointCount, out var temporaryBlockStorageDirectory, out var blockFiles,
                    out var centredX, out var centredY, out var centredZ, out errorMessage))
            {
                return false;
            }

            //Smoothing the points in the blocks
            if (!SmoothPointsInBlockFiles(ref blockFiles, out errorMessage))
            {
                return false;
            }

            //Read the results
            if (!ReadPointsIntoBuffers(originalPointCount, blockFiles, out var xValues, out var yValues, out var zValues,
                    out errorMessage))
            {
                return false;
            }

            try
            {
                Directory.Delete(temporaryBlockStorageDirectory, true); //This should delete all the files and subdirectories
            }
            catch (Exception e)
            {
                m_Logger.Warning("Failed to delete temporary directory: " + e.Message);
            }


            if (m_InterpolatedData.Length != cloudPoints.XValues.Length)
            {
                Array.Resize(ref m_InterpolatedData, cloudPoints.XValues.Length);
            }

            // Position i in the gathered buffers is the point ActiveIndices[i], because the split
            // placed active points first in that order. This holds only while ActiveIndices keeps
            // the same order between the split and here.
            m_IndicesToRetain = new int[m_Classifier.ActiveIndicesCount];

            for (var i = 0; i < m_Classifier.ActiveIndicesCount; i++)
            {
                // A slot still at exactly 0, 0, 0 is taken to be a point that no block retained,
                // and is skipped.
                if (xValues[i] == 0 && yValues[i] == 0 && zValues[i] == 0)
                {
                    continue;
                }

                xValues[i] += centredX;
                yValues[i] += centredY;
                zValues[i] += centredZ;
                var index = m_Classifier.ActiveIndices[i];
                cloudPoints.XValues[index] = xValues[i];
                cloudPoints.YValues[index] = yValues[i];
                cloudPoints.ZValues[index] = zValues[i];
                // Stores the ActiveIndices position i, the same kind of value the in-memory pass
                // records.
                m_IndicesToRetain[m_NumberOfRetainedIndices] = i;
                m_NumberOfRetainedIndices++;

                m_InterpolatedData[index] = true;
            }
            return true;
        }
    }
}
