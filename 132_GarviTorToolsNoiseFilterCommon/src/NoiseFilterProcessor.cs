/*
 * Turns a dictionary of pipeline parameter strings into a noise filter that picks which points of
 * a cloud to keep. CreateNoiseFilter and NoiseFilterParameterVerification run the same parser. It
 * reads a neighbour count or a search radius and an optional pair of thresholds, and hands every
 * other key to the shared classifier parameters. A processor is built only when parsing succeeds,
 * so FindRetainedIndices can rely on exactly one of count or radius being set. It then runs a
 * nearest-neighbour or radius point-to-plane filter and writes the kept indices into base-class
 * state.
 */
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.PCL;
using System.Collections.Generic;
using System.Globalization;

namespace GarviTor.Tools.NoiseFilter.Common
{
    public class NoiseFilterProcessor : LicensedClassifier<PointCloudData>
    {
        private readonly int ?m_NeighboursToFind;
        private readonly double ?m_SearchRadius;
        private readonly double ?m_AbsoluteThreshold;
        private readonly double ?m_RelativeThreshold;

        public static readonly LasPointDataTypes[] RequiredDataTypes =
            new LasPointDataTypes[1];

        /// <summary>
        /// Private so that every instance comes through CreateNoiseFilter, whose validation
        /// guarantees that exactly one of neighboursToFind and searchRadius is non-null.
        /// </summary>
        private NoiseFilterProcessor(int ?neighboursToFind, double ?searchRadius, double ?absoluteThreshold, double ?relativeThreshold,
            ClassifierParameters classifierParameters, Logger logger)
            : base(new NoiseFilterToolInfo(), classifierParameters, logger)
        {
            m_NeighboursToFind   = neighboursToFind;
            m_SearchRadius       = searchRadius;

            m_AbsoluteThreshold = absoluteThreshold;
            m_RelativeThreshold = relativeThreshold;
        }

        public static NoiseFilterProcessor CreateNoiseFilter(Dictionary<string, string> parameterDefinitions, Logger logger)
        {
            if (!GetParametersFromPipelineStrings(parameterDefinitions, out var neighbours, out var radius,
                                                  out var absoluteThreshold, out var relativeThreshold, out var classifierParameters))
                return null;
            
            return new NoiseFilterProcessor(neighbours, radius, absoluteThreshold, relativeThreshold, classifierParameters, logger);
        }

        /// <summary>
        /// Lets callers check a parameter set without building a processor; all parsed values are
        /// discarded.
        /// </summary>
        public static bool NoiseFilterParameterVerification(Dictionary<string, string> parameterPairs)
        {
            return GetParametersFromPipelineStrings(parameterPairs, out _, out _, out _, out _, out _);
        }

        private static bool GetParametersFromPipelineStrings(Dictionary<string, string> parameterPairs, out int ?neighbours,
            out double ?radius, out double ?absoluteThreshold, out double ?relativeThreshold,
            out ClassifierParameters classifierParameters)
        {
            neighbours = null;
            radius     = null;
            absoluteThreshold = null;
            relativeThreshold = null;
            classifierParameters = new ClassifierParameters();

            // The out values are assigned before this early return, so callers never see them
            // unset.
            if (parameterPairs == null)
                return false;

            string descriptor = string.Empty;

            foreach (var parameterPair in parameterPairs)
            {
                // A single empty key or value rejects the whole set, even one meant for the
                // classifier parameters.
                if (string.IsNullOrEmpty(parameterPair.Key) || string.IsNullOrEmpty(parameterPair.Value))
                    return false;

                if (parameterPair.Key == "neighbours")
                {
                    if (!int.TryParse(parameterPair.Value, out int neighboursResult))
                        return false;

                    if (neighboursResult < 1)
                        return false;

                    neighbours = neighboursResult;
                }
                else if (parameterPair.Key == "radius")
                {
                    // The invariant culture makes the comma a thousands separator, so "1,000.5"
                    // parses as 1000.5, and "0,5" does not parse as one half.
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double radiusResult))
                        return false;

                    radius = radiusResult;
                }
                else if (parameterPair.Key == "absoluteThreshold")
                {
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double absoluteThresholdResult))
                        return false;

                    absoluteThreshold = absoluteThresholdResult;
                }
                else if (parameterPair.Key == "relativeThreshold")
                {
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double relativeThresholdResult))
                        return false;

                    relativeThreshold = relativeThresholdResult;
                }
                else if (!classifierParameters.SetParameterFromFileStrings(parameterPair, out descriptor))
                    return false;
            }

            // Lifted comparisons are false for null, so only set values are range-checked here;
            // e.g. {radius: 0.5, absoluteThreshold: 0.1} fails because relativeThreshold is
            // missing.
            if (((neighbours == null && radius == null) || (neighbours != null && radius != null)) ||
                neighbours < 1 || radius <= 0 ||
                ((absoluteThreshold == null || relativeThreshold == null) && (absoluteThreshold != null || relativeThreshold != null)))
                return false;

            return true;
        }

        /// <summary>
        /// Only the classifier's active indices are filtered, and the filter writes the survivors
        /// straight into m_IndicesToRetain and m_NumberOfRetainedIndices.
        /// </summary>
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            m_Logger?.Info("Starting noise filtering...");
            
            PCLFilterUsingIndices filter = null;
            // When no neighbour count is set, the constructor invariant guarantees a radius, so
            // the .Value calls on either branch cannot throw.
            if (m_NeighboursToFind != null)
                filter = new KNNPointToPlaneFilterWrapper(m_NeighboursToFind.Value, m_AbsoluteThreshold, m_RelativeThreshold) {CentreToOrigin = true};
            else
                filter = new RadiusNNPointToPlaneFilterWrapper(m_SearchRadius.Value, m_SearchRadius.Value * 2.0d, m_AbsoluteThreshold, m_RelativeThreshold) { CentreToOrigin = true };

            // Progress messages go to the logger's Info method only when a logger exists.
            if (!filter.ApplyFilter(cloudPoints.XValues, cloudPoints.YValues, cloudPoints.ZValues, m_Classifier.ActiveIndices, m_Classifier.ActiveIndicesCount, 
                                    m_Logger == null ? null : new PCLFilter.MessageReporter(m_Logger.Info), null, ref m_IndicesToRetain, ref m_NumberOfRetainedIndices, out errorMessage))
            {
                // The filter is disposed on both the failure and the success path before
                // returning.
                filter.Dispose();
                return false;
            }

            filter.Dispose();

            return true;
        }
    }
}
