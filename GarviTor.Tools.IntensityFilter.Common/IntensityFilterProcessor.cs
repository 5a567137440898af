using System.Collections.Generic;
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Spatial;

namespace GarviTor.Tools.IntensityFilter.Common
{
    /// <summary>
    ///     Keeps the active points whose intensity lies within the given bounds (both inclusive).
    /// </summary>
    public class IntensityFilterProcessor : LicensedClassifier<PointCloudData>
    {
        /// <summary>
        ///     The point data types required by the intensity filter.
        /// </summary>
        public static readonly LasPointDataTypes[] RequiredDataTypes = { LasPointDataTypes.Intensity };

        private readonly ushort m_MinimumIntensity;

        private readonly ushort m_MaximumIntensity;

        private IntensityFilterProcessor(ushort minimumIntensity, ushort maximumIntensity,
            ClassifierParameters classifierParameters, Logger logger) : base(new IntensityFilterToolInfo(),
            classifierParameters, logger)
        {
            m_MinimumIntensity = minimumIntensity;
            m_MaximumIntensity = maximumIntensity;
        }

        /// <summary>
        /// Creates an intensity filter from the pipeline parameters ("minIntensity", "maxIntensity"
        /// and the classifier parameters), or null when they do not verify.
        /// </summary>
        public static IntensityFilterProcessor CreateIntensityFilter(Dictionary<string, string> parameterDefinitions,
            Logger logger)
        {
            if (!GetParametersFromPipelineStrings(parameterDefinitions, out var minimumIntensity,
                out var maximumIntensity, out var classifierParameters)) return null;

            return new IntensityFilterProcessor(minimumIntensity, maximumIntensity, classifierParameters, logger);
        }

        /// <summary>
        /// Function to pre-verify intensity filtering parameters.
        /// </summary>
        public static bool IntensityFilterParameterVerification(Dictionary<string, string> parameterPairs)
            => GetParametersFromPipelineStrings(parameterPairs, out _, out _, out _);

        /// <summary>
        /// At least one bound must be given; a missing one leaves that end open, and a minimum above
        /// the maximum is rejected. Any other key must be a classifier parameter.
        /// </summary>
        private static bool GetParametersFromPipelineStrings(Dictionary<string, string> parameterPairs,
            out ushort minimumIntensity, out ushort maximumIntensity,
            out ClassifierParameters classifierParameters)
        {
            minimumIntensity = ushort.MinValue;
            maximumIntensity = ushort.MaxValue;
            classifierParameters = new ClassifierParameters();

            if (parameterPairs == null) return false;

            var haveBound = false;
            foreach (KeyValuePair<string, string> parameter in parameterPairs)
            {
                if (string.IsNullOrEmpty(parameter.Key) || string.IsNullOrEmpty(parameter.Value)) return false;

                if (parameter.Key == "minIntensity")
                {
                    if (!ushort.TryParse(parameter.Value, out minimumIntensity)) return false;
                    haveBound = true;
                }
                else if (parameter.Key == "maxIntensity")
                {
                    if (!ushort.TryParse(parameter.Value, out maximumIntensity)) return false;
                    haveBound = true;
                }
                else if (!classifierParameters.SetParameterFromFileStrings(parameter, out _))
                {
                    return false;
                }
            }

            return haveBound && minimumIntensity <= maximumIntensity;
        }

        /// <inheritdoc />
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            errorMessage = "";

            m_Logger?.Info("Starting intensity filtering...");

            m_IndicesToRetain = new int[m_Classifier.ActiveIndicesCount];
            for (int i = 0; i < m_Classifier.ActiveIndicesCount; i++)
            {
                var intensity = cloudPoints.Intensity[m_Classifier.ActiveIndices[i]];
                if (intensity >= m_MinimumIntensity && intensity <= m_MaximumIntensity)
                {
                    m_IndicesToRetain[m_NumberOfRetainedIndices] = i;
                    m_NumberOfRetainedIndices++;
                }
            }

            return true;
        }
    }
}
