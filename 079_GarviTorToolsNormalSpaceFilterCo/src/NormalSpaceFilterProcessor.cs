/*
 * Turns string key/value pipeline parameters into a point filter that keeps a subset of a cloud's
 * active points, using per-axis bin counts, a sample size, and either a search radius or a
 * neighbour count. Both CreateNormalSpaceFilter and NormalSpaceFilterParameterVerification run the
 * same parser, so verification passes exactly when the factory would return a processor. The
 * factory then builds the processor, and the constructor fills in defaults for anything not
 * supplied. Later, FindRetainedIndices hands the stored settings, the coordinates and the
 * classifier's active indices to a disposable filter wrapper. The wrapper writes the retained
 * indices and their count into base-class fields.
 */
using System.Collections.Generic;
using System.Globalization;
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.PCL;

namespace GarviTor.Tools.NormalSpaceFilter.Common
{
    public class NormalSpaceFilterProcessor : LicensedClassifier<PointCloudData>
    {
        /// <summary>
        /// Neighbour count used when the parameters give neither a search radius nor a neighbour
        /// count.
        /// </summary>
        private const int s_DefaultNeighboursToFind = 7;
        /// <summary>
        /// After parsing, at most one of this and m_NeighboursToFind is set, and the constructor
        /// ensures at least one is.
        /// </summary>
        private readonly double? m_SearchRadius;
        private readonly int? m_NeighboursToFind;

        public static readonly LasPointDataTypes[] RequiredDataTypes = new LasPointDataTypes[1];

        /// <summary>
        /// Passed to the filter as its sample size unless a sampleSize parameter overrides it.
        /// </summary>
        private readonly int m_SampleSize = 50000;

        /// <summary>
        /// Default bin counts per axis; each parsed override replacing them is at least 1.
        /// </summary>
        private readonly int m_XBins = 10;
        private readonly int m_YBins = 10;
        private readonly int m_ZBins = 10;

        #region Construction 

        /// <summary>
        /// Private, so it is reached only through the factory, after the parser has validated every
        /// value.
        /// </summary>
        private NormalSpaceFilterProcessor(double? searchRadius, int? neighboursToFind, int? sampleSize, int? xBins, int? yBins, int? zBins, ClassifierParameters classifierParameters, Logger logger)
            : base(new NormalSpaceFilterToolInfo(), classifierParameters, logger)
        {
            m_SearchRadius = searchRadius;
            m_NeighboursToFind = neighboursToFind;
            // For example, parameters holding only sampleSize leave no radius and give 7
            // neighbours.
            if (!m_SearchRadius.HasValue && !m_NeighboursToFind.HasValue)
            {
                m_NeighboursToFind = s_DefaultNeighboursToFind;
            }

            if (sampleSize.HasValue)
                m_SampleSize = sampleSize.Value;

            if (xBins.HasValue)
                m_XBins = xBins.Value;
            if (yBins.HasValue)
                m_YBins = yBins.Value;
            if (zBins.HasValue)
                m_ZBins = zBins.Value;
        }

        /// <summary>
        /// Returns null instead of throwing when any pair is empty, malformed or out of range, so
        /// callers must check the result.
        /// </summary>
        public static NormalSpaceFilterProcessor CreateNormalSpaceFilter(Dictionary<string, string> parameterDefinitions, Logger logger)
        {
            if (!GetParametersFromPipelineStrings(parameterDefinitions, out double? searchRadius, out var neighbours, out var sampleSize, out var xBins, out var yBins, out var zBins, out var classifierParameters))
            {
                return null;
            }
            return new NormalSpaceFilterProcessor(searchRadius, neighbours, sampleSize, xBins, yBins, zBins, classifierParameters, logger);
        }

        public static bool NormalSpaceFilterParameterVerification(Dictionary<string, string> parameterPairs)
        {
            return GetParametersFromPipelineStrings(parameterPairs, out _, out _, out _, out _, out _, out _, out _);
        }

        /// <summary>
        /// Stops at the first bad pair and returns false, leaving the outs partly filled. An empty
        /// dictionary returns true with every value null.
        /// </summary>
        private static bool GetParametersFromPipelineStrings(Dictionary<string, string> parameterPairs, out double? searchRadius, out int? neighbours, out int? sampleSize, out int? xBins, out int? yBins, out int? zBins, out ClassifierParameters classifierParameters)
        {
            searchRadius = null;
            neighbours = null;
            sampleSize = null;
            xBins = null;
            yBins = null;
            zBins = null;
            classifierParameters = new ClassifierParameters();
            string errorMessage = null;

            if (parameterPairs == null)
                return false;

            foreach (var parameter in parameterPairs)
            {
                if (string.IsNullOrEmpty(parameter.Key) || string.IsNullOrEmpty(parameter.Value))
                    return false;

                switch (parameter.Key)
                {
                    case "searchRadius":
                        // Invariant culture plus AllowThousands means "1,500" reads as 1500; zero
                        // and negative radii are rejected next.
                        if (!double.TryParse(parameter.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var searchRadiusValue))
                            return false;
                        if (searchRadiusValue <= 0)
                            return false;
                        searchRadius = searchRadiusValue;
                        break;
                    case "neighbours":
                        // Unlike the radius, the integer values are parsed with the current
                        // culture.
                        if (!int.TryParse(parameter.Value, out var neighboursValue))
                            return false;
                        if (neighboursValue < 1)
                            return false;
                        neighbours = neighboursValue;
                        break;
                    case "sampleSize":
                        if (!int.TryParse(parameter.Value, out var sampleSizeValue))
                            return false;
                        if (sampleSizeValue < 1)
                            return false;
                        sampleSize = sampleSizeValue;
                        break;
                    case "xBins":
                        if (!int.TryParse(parameter.Value, out var xBinsValue))
                            return false;
                        if (xBinsValue < 1)
                            return false;
                        xBins = xBinsValue;
                        break;
                    case "yBins":
                        if (!int.TryParse(parameter.Value, out var yBinsValue))
                            return false;
                        if (yBinsValue < 1)
                            return false;
                        yBins = yBinsValue;
                        break;
                    case "zBins":
                        if (!int.TryParse(parameter.Value, out var zBinsValue))
                            return false;
                        if (zBinsValue < 1)
                            return false;
                        zBins = zBinsValue;
                        break;
                    default:
                        // Any key not handled above goes to the shared classifier parameters, and
                        // their rejection fails the whole set.
                        if (!classifierParameters.SetParameterFromFileStrings(parameter, out errorMessage))
                            return false;
                        break;
                }

                // Only one is allowed
                if (searchRadius.HasValue && neighbours.HasValue)
                    return false;
            }

            return true;
        }

        #endregion Construction

        /// <summary>
        /// On success, the wrapper writes the retained indices and their count straight into the
        /// base fields. On failure, the wrapper's error message is returned with false. With no
        /// logger, no progress callback is passed.
        /// </summary>
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            m_Logger?.Info("Starting non-uniform space filtering...");
            // The using block disposes the wrapper after filtering, whether ApplyFilter succeeds
            // or not.
            using (var filter = new NormalSpaceSamplingFilterWrapper(m_SearchRadius, m_NeighboursToFind, this.m_SampleSize, m_XBins, m_YBins, m_ZBins))
            {
                if (!filter.ApplyFilter(cloudPoints.XValues, cloudPoints.YValues, cloudPoints.ZValues, m_Classifier.ActiveIndices,
                    m_Classifier.ActiveIndicesCount, m_Logger == null ? (PCLFilter.MessageReporter)null : m_Logger.Info, null,
                    out m_IndicesToRetain, out m_NumberOfRetainedIndices, out errorMessage))
                    return false;
            }
            return true;
        }
    }
}
