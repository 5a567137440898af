using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Licensing.Utilities;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Tools.TimeFilter.Common
{
    /// <summary>
    /// Segmentation type.
    /// </summary>
    enum SegmentationType
    {
        [System.ComponentModel.Description("In")] In,
        [System.ComponentModel.Description("Out")] Out
    }

    /// <summary>
    /// Time type
    /// </summary>
    enum TimeType
    {
        [System.ComponentModel.Description("Relative")] Relative,
        [System.ComponentModel.Description("Absolute")] Absolute
    }
    
    /// <summary>
    /// Time based classifier.
    /// </summary>
    public class TimeFilterProcessor : LicensedClassifier<PointCloudData>
    {
        /// <summary>
        /// Points must carry a GPS timestamp, because filtering reads GpsTime for every active
        /// index.
        /// </summary>
        public static readonly LasPointDataTypes[] RequiredDataTypes = { LasPointDataTypes.GpsTimeStamp };

        private const string s_MinTimeId = "minTime";
        private const string s_MaxTimeId = "maxTime";
        private const string s_SegmentationTypeId = "segmentationType";
        private const string s_TimeTypeId = "timeType";

        private readonly SegmentationType m_SegmentationType;
        private double m_MinimumTime = Double.NegativeInfinity;
        private double m_MaximumTime = Double.PositiveInfinity;
        private readonly TimeType m_TimeType = TimeType.Absolute;

        private TimeFilterProcessor(double minimumTime, double maximumTime, SegmentationType segmentationType,
            TimeType timeType, ClassifierParameters classifierParameters, Logger logger)
            : base(new TimeFilterToolInfo(), classifierParameters, logger)
        {
            m_MinimumTime = minimumTime;
            m_MaximumTime = maximumTime;
            m_SegmentationType = segmentationType;
            m_TimeType = timeType;
        }

        /// <summary>
        /// Returns null when the parameters are missing or invalid, and no processor is built in
        /// that case.
        /// </summary>
        public static TimeFilterProcessor CreateTimeFilter(Dictionary<string, string> parameterDefinitions, Logger logger)
        {
            if (!GetParametersFromPipelineStrings(parameterDefinitions, out double minimumTime,
                    out double maximumTime, out SegmentationType segmentationType, out TimeType timeType, 
                    out ClassifierParameters classifierParameters)) return null;
            return new TimeFilterProcessor(minimumTime, maximumTime, segmentationType, timeType, classifierParameters, logger);
        }

        /// <summary>
        /// This runs the same parsing as the factory, so a parameter set that passes here will also
        /// build a filter.
        /// </summary>
        public static bool TimeFilterParameterVerification(Dictionary<string, string> parameterPairs)
        {
            return GetParametersFromPipelineStrings(parameterPairs, out double _, out double _, out SegmentationType _, out TimeType _, out ClassifierParameters _);
        }

        private static bool GetParametersFromPipelineStrings(Dictionary<string, string> parameterPairs,
            out double minimumTime, out double maximumTime, out SegmentationType segmentationType,
            out TimeType timeType, out ClassifierParameters classifierParameters)
        {
            // Read the valid values for the segmentation type from the enum.
            string[] segmentationTypeOptions = Enum.GetNames(typeof(SegmentationType));
            string[] timeTypeOptions = Enum.GetNames(typeof(TimeType));
            // Set defaults.
            minimumTime = Double.NegativeInfinity;
            maximumTime = Double.PositiveInfinity;
            segmentationType = SegmentationType.In;
            timeType = TimeType.Absolute;
            classifierParameters = new ClassifierParameters();
            // Check that there are parameters to parse
            if (parameterPairs == null) return false;
            double? minimumTimeParameterValue = null;
            double? maximumTimeParameterValue = null;
            string parameterErrorMessage = default;
            // Parse the parameter values.
            foreach (KeyValuePair<string, string> parameterPair in parameterPairs)
            {
                // An empty key or value anywhere fails the whole set, even for keys this filter
                // does not read.
                if (String.IsNullOrEmpty(parameterPair.Key) || String.IsNullOrEmpty(parameterPair.Value))
                {
                    return false;
                }
                if (parameterPair.Key == s_MinTimeId)
                {
                    // Double.TryParse follows the current culture, so how a decimal separator is
                    // read depends on the machine locale.
                    if (!Double.TryParse(parameterPair.Value, out double minimumTimeValue))
                    {
                        return false;
                    }
                    minimumTimeParameterValue = minimumTimeValue;
                    minimumTime = minimumTimeValue;
                }
                else if (parameterPair.Key == s_MaxTimeId)
                {
                    if (!Double.TryParse(parameterPair.Value, out double maximumTimeValue))
                    {
                        return false;
                    }
                    maximumTimeParameterValue = maximumTimeValue;
                    maximumTime = maximumTimeValue;
                }
                else if (parameterPair.Key == s_SegmentationTypeId)
                {
                    // The name is checked against the exact enum names first, so only "In"/"Out"
                    // and "Relative"/"Absolute" are accepted. Enum.TryParse on its own would also
                    // take numeric strings.
                    if (!segmentationTypeOptions.Contains(parameterPair.Value)) return false;
                    Enum.TryParse(parameterPair.Value, out segmentationType);
                }
                else if (parameterPair.Key == s_TimeTypeId)
                {
                    if (!timeTypeOptions.Contains(parameterPair.Value)) return false;
                    Enum.TryParse(parameterPair.Value, out timeType);
                }
                else
                {
                    // Any key not handled here goes to the general classifier parameters, and a
                    // key they reject fails validation.
                    if (!classifierParameters.SetParameterFromFileStrings(parameterPair, out parameterErrorMessage)) return false;
                }
            }
            // If minimum and maximum time have not been supplied this cannot run.
            if (!minimumTimeParameterValue.HasValue && !maximumTimeParameterValue.HasValue) return false;
            // If the maximum time is not greater than the minimum time this cannot run.
            if (maximumTime <= minimumTime) return false;
            return true;
        }
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            errorMessage = "";
            m_Logger?.Info("Starting Time filtering...");
            Func<double, bool> classificationSense;
            // Update the maximum and minimum times if relative time is selected.
            if (m_TimeType == TimeType.Relative)
            {
                // Relative bounds are offsets from the earliest GPS time of the cloud's points
                // (active and excluded; slots of points outside the extents hold no time), e.g.
                // minTime 10 with a first point at 5000 gives a lower bound of 5010. The fields
                // are shifted in place, so calling this again on the same instance would add the
                // offset a second time.
                double[] gpsTimes = cloudPoints.GpsTime;
                double firstGpsTime = m_Classifier.ActiveIndices.Take(m_Classifier.ActiveIndicesCount)
                    .Concat(m_Classifier.ExcludedIndices.Take(m_Classifier.ExcludedIndicesCount))
                    .Min(i => gpsTimes[i]);
                m_MinimumTime += firstGpsTime;
                m_MaximumTime += firstGpsTime;
            }
            // Construct a lamba function to apply the segmentation logic.
            if (m_SegmentationType == SegmentationType.Out)
            {
                // "Out" keeps the points whose time falls outside the window, and "In" keeps the
                // points inside it.
                classificationSense = time => !WithinBounds(time);
            }
            else if (m_SegmentationType == SegmentationType.In)
            {
                classificationSense = time => WithinBounds(time);
            }
            else
            {
                errorMessage = "Unrecognised segmentation type requested.";
                return false;
            }
            // Allocate the retained indices
            m_IndicesToRetain = new int[m_Classifier.ActiveIndicesCount];
            // Go through the active indices applying the segmentation logic to the time values.
            for (int relativeIndex = 0; relativeIndex < m_Classifier.ActiveIndicesCount; relativeIndex++)
            {
                int activeIndex = m_Classifier.ActiveIndices[relativeIndex];
                double time = cloudPoints.GpsTime[activeIndex];
                
                if (classificationSense(time))
                {
                    // The stored value is the position within the active indices, not the point
                    // index itself, so it must be read through the active index list.
                    m_IndicesToRetain[m_NumberOfRetainedIndices] = relativeIndex;
                    m_NumberOfRetainedIndices++;
                }
            }

            return true;
        }

        private bool WithinBounds(double time)
        {
            // Both bounds are inclusive. A NaN time fails both comparisons, so it is dropped for
            // "In" and kept for "Out".
            return time >= m_MinimumTime && time <= m_MaximumTime;
        }
    }
}
