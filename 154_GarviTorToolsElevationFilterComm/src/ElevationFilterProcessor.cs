using System.Collections.Generic;
using System.Globalization;
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Tools.ElevationFilter.Common
{
    public class ElevationFilterProcessor : LicensedClassifier<PointCloudData>
    {
        /// <summary>
        ///     The point data types required by the elevation filter.
        /// </summary>
        public static readonly LasPointDataTypes[] RequiredDataTypes = {LasPointDataTypes.Z};

        /// <summary>
        ///     The lowest elevation of the points to retain.
        /// </summary>
        private readonly double m_MinimumElevation = double.MinValue;

        private readonly double m_MaximumElevation = double.MaxValue;

        /// <summary>
        ///     The constructor for the <see cref="ElevationFilterProcessor" /> class.
        /// </summary>
        private ElevationFilterProcessor(double minFilterRange, double maxFilterRange,
            ClassifierParameters classifierParameters, Logger logger) : base(new ElevationFilterToolInfo(),
            classifierParameters, logger)
        {
            m_MinimumElevation = minFilterRange;
            m_MaximumElevation = maxFilterRange;
        }

        /// <summary>
        /// Try to create an elevation filter from the parameter definitions.
        /// </summary>
        /// <param name="parameterDefinitions">The parameter pairs used to create the filter.</param>
        /// <param name="logger">The logger to use when creating the processor.</param>
        /// <returns>The elevation filter.</returns>
        public static ElevationFilterProcessor CreateElevationFilter(Dictionary<string, string> parameterDefinitions,
            Logger logger)
        {
            // This returns null rather than throwing when the parameters do not verify.
            if (!GetParametersFromPipelineStrings(parameterDefinitions, out double minFilterRange,
                out double maxFilterRange, out ClassifierParameters classifierParameters)) return null;

            return new ElevationFilterProcessor(minFilterRange, maxFilterRange, classifierParameters, logger);
        }

        /// <summary>
        /// Function to pre-verify elevation filtering parameters.
        /// </summary>
        /// <param name="parameterPairs">The parameter pairs used to filter by elevation.</param>
        /// <returns>False if pipeline parameters are incorrect.</returns>
        public static bool ElevationFilterParameterVerification(Dictionary<string, string> parameterPairs)
            => GetParametersFromPipelineStrings(parameterPairs, out _, out _, out _);

        /// <summary>
        /// The function that will output operation parameters based on pipelines parameter pairs.
        /// </summary>
        /// <param name="parameterPairs">Parameters of the elevation filtering operation</param>
        /// <param name="minFilterRange">The lowest elevation to retain.</param>
        /// <param name="maxFilterRange">The highest elevation to retain.</param>
        /// <param name="classifierParameters">ClassifierParameters to be used alongside</param>
        /// <returns>False if pipeline parameters are incorrect</returns>
        private static bool GetParametersFromPipelineStrings(Dictionary<string, string> parameterPairs,
            out double minFilterRange, out double maxFilterRange,
            out ClassifierParameters classifierParameters)
        {
            // The out values are assigned before any early return, so a missing bound keeps its
            // unbounded default.
            minFilterRange = double.MinValue;
            maxFilterRange = double.MaxValue;
            classifierParameters = new ClassifierParameters();

            if (parameterPairs == null) return false;

            double? minFilterElevation = null;
            double? maxFilterElevation = null;
            string parameterError = null;
            // split out parameters
            foreach (KeyValuePair<string, string> parameter in parameterPairs)
            {
                // One empty key or value rejects the whole set. Keys are compared
                // case-sensitively, so "MinElevation" is not read as a bound and goes to the
                // classifier parameters.
                if (string.IsNullOrEmpty(parameter.Key) || string.IsNullOrEmpty(parameter.Value)) return false;

                if (parameter.Key == "minElevation")
                {
                    if (!double.TryParse(parameter.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double outputMinFilterElevation))
                        return false;

                    minFilterElevation = outputMinFilterElevation;
                    minFilterRange = outputMinFilterElevation;
                }
                else if (parameter.Key == "maxElevation")
                {
                    if (!double.TryParse(parameter.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double outputMaxFilterElevation))
                        return false;
                    
                    maxFilterElevation = outputMaxFilterElevation;
                    maxFilterRange = outputMaxFilterElevation;
                }
                else
                {
                    // Any key that is not an elevation bound must be accepted by the shared
                    // classifier options, otherwise the whole set is rejected.
                    if (!classifierParameters.SetParameterFromFileStrings(parameter, out parameterError)) return false;
                }
            }

            // At least one bound must be given. If both are given, min must not exceed max, so min
            // 10 with max 5 is rejected, while min 5 with max 5 keeps only points at exactly 5.
            if (!minFilterElevation.HasValue && !maxFilterElevation.HasValue || maxFilterRange < minFilterRange)
                return false;

            return true;
        }

        /// <inheritdoc />
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            errorMessage = "";

            m_Logger?.Info($"Starting elevation filtering...");

            // The array is sized for the case where every active point is kept. Only the first
            // m_NumberOfRetainedIndices entries are filled.
            m_IndicesToRetain = new int[m_Classifier.ActiveIndicesCount];
            // Iterate through scan indices
            for (int i = 0; i < m_Classifier.ActiveIndicesCount; i++)
            {
                int pointIndex = m_Classifier.ActiveIndices[i];

                double elev = cloudPoints.ZValues[pointIndex];
                // Both bounds are inclusive, so a point exactly at the minimum or maximum
                // elevation is kept. An unset bound stays at double.MinValue or double.MaxValue,
                // so it never excludes a point.
                if (elev >= m_MinimumElevation && elev <= m_MaximumElevation)
                {
                    // This index should be retained so add to indicesToRetain
                    m_IndicesToRetain[m_NumberOfRetainedIndices] = i;
                    m_NumberOfRetainedIndices++;
                }
            }

            return true;
        }
    }
}
