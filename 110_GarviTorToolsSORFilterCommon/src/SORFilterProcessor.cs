/*
 * Removes outlier points from a point cloud by ordering the active points along the cloud's
 * longest axis, cutting that order into contiguous blocks and filtering the blocks in parallel,
 * each with a small overlap on both sides. The factory and the verification method both parse
 * pipeline key/value strings through GetParametersFromPipelineStrings. FindRetainedIndices
 * gathers, under a lock, the positions the filter keeps, recording only those in each block's own
 * range so overlap points are not counted twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GarviTor.Classifiers;
using GarviTor.General;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.PCL;

namespace GarviTor.Tools.SORFilter.Common
{
    public class SORFilterProcessor : LicensedClassifier<PointCloudData>
    {
        /// <summary>
        /// Number of neighbours passed to the filter wrapper; parsing guarantees it is at least 1.
        /// </summary>
        private readonly int m_NeighboursToFind;
        private readonly double m_SDVMultiplier;

        private SORFilterProcessor(  int neighboursToFind, double sDVMultiplier, ClassifierParameters classifierParameters, Logger logger) 
            :
            base (new SORFilterToolInfo(), classifierParameters, logger) 
        {
            m_NeighboursToFind = neighboursToFind;
            m_SDVMultiplier = sDVMultiplier;
        }

        /// <summary>
        /// A one-element array holding the enum's default value.
        /// </summary>
        public static readonly LasPointDataTypes[] RequiredDataTypes = new LasPointDataTypes[1];

        /// <summary>
        /// Returns null rather than throwing when any parameter fails to parse.
        /// </summary>
        public static SORFilterProcessor CreateSORFilter(Dictionary<string, string> parameterDefinitions, Logger logger)
        {
            if (GetParametersFromPipelineStrings(parameterDefinitions, out var neighboursToFind, out var sDVMultiplier, out var classifierParameters))
                return new SORFilterProcessor ( neighboursToFind, sDVMultiplier, classifierParameters, logger);
            return null;
        }

        /// <summary>
        /// Runs the same parsing as the factory and discards the parsed values, so both accept
        /// exactly the same inputs.
        /// </summary>
        public static bool SORFilterParameterVerification(Dictionary<string, string> parameterPairs)
        {
            return GetParametersFromPipelineStrings(parameterPairs, out var _, out var _, out var _);
        }

        /// <summary>
        /// Fails on a null dictionary, on any empty key or value, or if "neighbours" or "threshold"
        /// is absent; the out values are still set to defaults on failure.
        /// </summary>
        private static bool GetParametersFromPipelineStrings(
            Dictionary<string, string> parameterPairs,
            out int neighboursToFind,
            out double sDVMultiplier, out ClassifierParameters classifierParameters)
        {
            var errorMessage = "";
            neighboursToFind = 0;
            sDVMultiplier = 0;
            classifierParameters = new ClassifierParameters();
            if (parameterPairs == null)
                return false;

            int? ntf = null;
            double? sdm = null;

            foreach (var keyValue in parameterPairs)
            {
                if (string.IsNullOrEmpty(keyValue.Key) || string.IsNullOrEmpty(keyValue.Value))
                    return false;
                else
                {
                    switch (keyValue.Key)
                    {
                        case "neighbours":
                            if (!int.TryParse(keyValue.Value, out int neighbours))
                                return false;

                            if (ntf < 1)
                                return false;

                            ntf = neighbours;
                            break;

                        case "threshold":
                            // Parses with the invariant culture and accepts exponents and
                            // thousands separators, so "1,000.5" reads as 1000.5 whatever the
                            // machine locale.
                            if (!double.TryParse(keyValue.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double sdv))
                                return false;

                            sdm = sdv;
                            break;

                        default:
                            // Any key other than the two filter keys goes to the shared classifier
                            // parameters, and an unknown or bad one rejects the whole set.
                            if (!classifierParameters.SetParameterFromFileStrings(keyValue, out errorMessage))
                                return false;
                            break;
                    }
                }
            }

            // The final range check on the parsed neighbour count happens here, so "neighbours=0"
            // is rejected.
            if (ntf == null || sdm == null || ntf < 1)
                return false;

            neighboursToFind = ntf.Value;
            sDVMultiplier = sdm.Value;
            return true;
        }

        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            errorMessage = "";
            m_Logger?.Info("Starting SOR filtering...");

            // The filter reads these axis values through ActiveIndices, so sorting lets each block
            // be a contiguous run of spatially close points.
            var sortingAxisValues = m_Classifier.OrderActiveIndicesByLongestAxis(cloudPoints);

            int maxCloudBlockSize = 30000000;
            // Example: 70,000,000 active points gives floor(2.33) = 2 blocks of 35,000,000 each,
            // so a block can exceed the 30,000,000 cap; 10,000,000 points gives 0, raised to 1.
            int numberOfBlocks = (int)Math.Floor(m_Classifier.ActiveIndicesCount / (double)maxCloudBlockSize);
            numberOfBlocks = Math.Max(numberOfBlocks, 1);
            int pointsPerBlock = (int)Math.Ceiling(m_Classifier.ActiveIndicesCount / (double)numberOfBlocks);

            var sorFilter = new SORFilterWrapper(m_NeighboursToFind, m_SDVMultiplier);
            var xValues = cloudPoints.XValues;
            var yValues = cloudPoints.YValues;
            var zValues = cloudPoints.ZValues;

            // Overlap along the sorting axis, so points near a block edge still find neighbours
            // from the adjacent block.
            const double bufferWidth = 0.03; //regions buffered around this metre value.
            var retainedIndicesLock = new object();
            // Holds positions in ActiveIndices order, not raw point indices, filled in the order
            // blocks finish.
            m_IndicesToRetain = new int[m_Classifier.ActiveIndicesCount];
            var sorError = "";
            
            // Leaves one core free and caps at 15; for example, 8 cores gives 7 workers and 1 core
            // gives 1.
            int maxProcessorCount = Math.Min(Math.Max(Environment.ProcessorCount - 1, 1), 15);
            Parallel.For(0, numberOfBlocks, new ParallelOptions{MaxDegreeOfParallelism = maxProcessorCount}, blockNumber =>
            {
                int startI = blockNumber * pointsPerBlock;
                int numberOfInternalPoints = Math.Min(pointsPerBlock,
                    m_Classifier.ActiveIndicesCount - blockNumber * pointsPerBlock);
                int minI = startI;
                int maxI = startI + numberOfInternalPoints - 1;
                // Extends the block backwards while the point at startI still lies within
                // bufferWidth of the block's first internal point.
                while (startI > 0 && sortingAxisValues[m_Classifier.ActiveIndices[minI]] -
                    sortingAxisValues[m_Classifier.ActiveIndices[startI]] <= bufferWidth)
                {
                    startI--;
                    numberOfInternalPoints++;
                }

                // Extends the block forwards in the same way, measured from the last internal
                // point maxI.
                while (startI + numberOfInternalPoints < m_Classifier.ActiveIndicesCount &&
                    sortingAxisValues[m_Classifier.ActiveIndices[startI + numberOfInternalPoints - 1]] -
                    sortingAxisValues[m_Classifier.ActiveIndices[maxI]] <= bufferWidth)
                {
                    numberOfInternalPoints++;
                }

                int[] blockIndices = new int[numberOfInternalPoints];
                for (int i = 0; i < numberOfInternalPoints; i++)
                    blockIndices[i] = m_Classifier.ActiveIndices[startI + i];



                // Each value in output is treated as an offset into blockIndices, which is why
                // startI is added below.
                var success = sorFilter.ApplyFilter(xValues, yValues, zValues, blockIndices, numberOfInternalPoints, null, null, out var output, out var numberOfOutputPoints, out var errorCode);

                // The lock guards the shared retained count, since every block appends to the same
                // array.
                lock (retainedIndicesLock)
                {
                    for (int i = 0; i < numberOfOutputPoints; i++)
                    {
                        int index = startI + output[i];
                        // Skips overlap points, which belong to a neighbouring block's internal
                        // range and are recorded by that block.
                        if (index < minI || index > maxI)
                            continue;
                        m_IndicesToRetain[m_NumberOfRetainedIndices] = index;
                        m_NumberOfRetainedIndices++;
                    }
                }

                // Points from a failed block are still appended first; the error is reported only
                // after all blocks finish.
                if (!success)
                {
                    sorError = errorCode;
                }
            });

            // Disposed only once Parallel.For returns, because all blocks share this one wrapper.
            sorFilter.Dispose();
            if (sorError != "")
            {
                errorMessage = sorError;
                return false;
            }

            return true;
        }
    }
}
