using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Classifiers;
using GarviTor.General.Logging;
using GarviTor.Licensing.Utilities;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.VoxelMaps;

namespace GarviTor.Tools.TransientFilter.Common
{
    /// <summary>
    ///     The processor to perform a transient thinning of point cloud data
    /// </summary>
    public class TransientFilterProcessor : LicensedClassifier<PointCloudData>
    {
        #region Constants and Fields

        // Default values for processor parameters
        private const Double s_DefaultGridSize = 0.1;
        private const Double s_DefaultTimeThresholdSeconds = 3;
        private const Int32 s_DefaultPopulatedThreshold = 1;
        private readonly Int32 m_PopulatedThreshold;
        private readonly Double m_GridSize;
        private readonly Double m_TimeThresholdSeconds;

        #endregion Constants and Fields

        #region Constructors

        /// <summary>
        /// The required input data types for the classifier processor
        /// </summary>
        public static readonly LasPointDataTypes[] RequiredDataTypes = { LasPointDataTypes.X, LasPointDataTypes.Gps };

        /// <summary>
        /// A private constructor used by the static factory method to construct instances
        /// of the TransientFilterProcessor
        /// </summary>
        /// <param name="gridSize">The grid size to use when constructing the voxel map</param>
        /// <param name="timeThresholdSeconds">The time threshold used in the transient filtering</param>
        /// <param name="populatedThreshold">The number of points that need to occupy a grid
        /// voxel to not automatically retain all points in that voxel</param>
        /// <param name="classifierParameters">A base set of classifier parameters: mainly used to set band pass filter information</param>
        /// <param name="logger">The logger instance to log progress processing information to, or retain logs between application runs</param>
        private TransientFilterProcessor(Double gridSize, Double timeThresholdSeconds, Int32 populatedThreshold, ClassifierParameters classifierParameters, Logger logger)
            : base(new TransientFilterToolInfo(), classifierParameters, logger)
        {
            m_GridSize = gridSize;
            m_TimeThresholdSeconds = timeThresholdSeconds;
            m_PopulatedThreshold = populatedThreshold;
        }

        #endregion Constructors

        #region API

        /// <summary>
        ///     The static factory method to create instances of the TransientFilterProcessor.
        /// </summary>
        /// <param name="parameterDefinitions">A collection of (Key, Value) type pairs to set key-value parameters with</param>
        /// <param name="logger">A logger instance used to create logs with</param>
        /// <returns>An instance of a fully initiallised <see cref="TransientFilterProcessor" /></returns>
        public static TransientFilterProcessor CreateTransientFilter(Dictionary<String, String> parameterDefinitions, Logger logger)
        {
            // Exit early if parameter strings are incorrect
            Double gridSize;
            Double timeThresholdSeconds;
            Int32 populatedThreshold;
            ClassifierParameters classifierParameters;
            // A null return from the factory means at least one supplied string was empty,
            // unparsable, out of range or rejected by the base classifier parameters.
            if (!GetParametersFromPipelineStrings(parameterDefinitions, out gridSize,
                                                  out timeThresholdSeconds, out populatedThreshold,
                                                  out classifierParameters))
                return null;

            return new TransientFilterProcessor(gridSize, timeThresholdSeconds,
                                                populatedThreshold, classifierParameters, logger);
        }

        /// <summary>
        ///     A static method, to test whether a pipeline transient filter component would successfully
        ///     create a <see cref="TransientFilterProcessor" /> if created with the <paramref name="parameterPairs" />
        /// </summary>
        /// <param name="parameterPairs">The parameter key-value string pairs to test</param>
        /// <returns>True if the parameters are valid for creating a <see cref="TransientFilterProcessor" />, false otherwise</returns>
        public static Boolean TransientFilterParameterVerification(Dictionary<string, string> parameterPairs)
        {
            // Simply return true is parameters pass verification. They don't require initialising, so we don't have
            // to worry about undefined out variables here
            return GetParametersFromPipelineStrings(parameterPairs, out _, out _, out _, out _);
        }

        /// <summary>
        ///     An internal method which is shared by both the <see cref="CreateTransientFilter" /> and
        /// <see cref="TransientFilterParameterVerification" /> methods. This retrieves all the required
        ///     parameters from the <paramref name="parameterPairs" />
        /// </summary>
        /// <param name="parameterPairs">The key-value parameter pairs to retrieve a filter from</param>
        /// <returns>True if the parameters are able to retrieve TransientFilterProcessor parameters, false otherwise</returns>
        private static Boolean GetParametersFromPipelineStrings(Dictionary<String, String> parameterPairs,
                                                                out Double gridSize,
                                                                out Double timeThresholdSeconds,
                                                                out Int32 populatedThreshold,
                                                                out ClassifierParameters classifierParameters)
        {
            // Default values for the out
            gridSize = s_DefaultGridSize;
            // Every out value is filled with its default before any check, so callers get defined
            // values even on a false return.
            timeThresholdSeconds = s_DefaultTimeThresholdSeconds;
            populatedThreshold = s_DefaultPopulatedThreshold;
            classifierParameters = new ClassifierParameters();

            // A null dictionary is rejected, but an empty one falls through the loop and returns
            // true with every default in place.
            if (parameterPairs == null)
                return false;

            // Go through the string pairs, ensure the associated parameters are set correctly
            Double tempDouble;
            Int32 tempInt;
            // Passed by ref to the base parameter parser. Its content is not checked here; only
            // the boolean result decides success.
            String errorMessage = default;
            // Keys are unique within a Dictionary, so each setting can be assigned at most once
            // per call.
            foreach (KeyValuePair<String, String> keyValuePair in parameterPairs)
            {
                // Check the strings are defined correctly
                if (String.IsNullOrEmpty(keyValuePair.Key) || String.IsNullOrEmpty(keyValuePair.Value))
                    return false;

                // Check the grid size value strings are valid
                if (keyValuePair.Key == "gridSize")
                {
                    // Double.TryParse follows the current culture, so the decimal separator in the
                    // value string must match the machine's locale.
                    if (!Double.TryParse(keyValuePair.Value, out tempDouble))
                        return false;
                    // A zero or negative cell size cannot divide the extents into cubes, so both
                    // are refused.
                    if (tempDouble <= 0)
                        return false;
                    gridSize = tempDouble;
                }

                // Check the time threshold string is valid
                else if (keyValuePair.Key == "timeThresholdSeconds")
                {
                    if (!Double.TryParse(keyValuePair.Value, out tempDouble))
                        return false;
                    // Zero is refused as well. Cells are kept only when their spread is strictly
                    // greater than the threshold, so the threshold must be positive.
                    if (tempDouble <= 0)
                        return false;
                    timeThresholdSeconds = tempDouble;
                }

                // Check the populated threshold string is valid
                else if (keyValuePair.Key == "populatedThreshold")
                {
                    if (!Int32.TryParse(keyValuePair.Value, out tempInt))
                        return false;
                    // One is the smallest allowed value. At one, every cell is large enough to be
                    // judged on its time spread, and no cell is kept whole just for being sparse.
                    if (tempInt < 1)
                        return false;
                    populatedThreshold = tempInt;
                }

                // Check if the parameter string is a base classifier processor string
                else if (!classifierParameters.SetParameterFromFileStrings(keyValuePair, out errorMessage))
                    return false;
            }

            // Return true anyway, as all values are optional if not defined
            return true;
        }

        #endregion API

        /// <summary>
        ///     Finds the indices of points to retain for the Transient filter, using values set on the
        ///     <see cref="TransientFilterProcessor" />
        /// </summary>
        /// <param name="cloudPoints">A reference to the point cloud to filter from</param>
        /// <param name="errorMessage">A returned out parameter, a user string that is only set if false is returned for finding retained indices</param>
        /// <returns>True if the processor was able to find retained indices, false otherwise</returns>
        protected override Boolean FindRetainedIndices(ref PointCloudData cloudPoints, out String errorMessage)
        {
            errorMessage = "";
            m_Logger?.Info("Starting transient filtering...");

            // Convert the data into a collection the voxeliser can voxelise
            PointCloudPointArrayAndGPSWithIndices collectionToVoxelise =
                PointCloudPointArrayAndGPSWithIndices.CreatePointCloudPointArray(cloudPoints.XValues, cloudPoints.YValues,
                                                                                 cloudPoints.ZValues, cloudPoints.GpsTime,
                                                                                 m_Classifier.ActiveIndices,
                                                                                 m_Classifier.ActiveIndicesCount);
            // The thinner is sized from the active subset only, matching the collection built
            // above, rather than from the whole cloud.
            TransientPointThinner<PointCloudPointArrayAndGPSWithIndices> transientThinner =
                new TransientPointThinner<PointCloudPointArrayAndGPSWithIndices>
                    (collectionToVoxelise.Extents, m_GridSize, m_Classifier.ActiveIndicesCount, m_TimeThresholdSeconds,
                     m_PopulatedThreshold, default(GridType));
            // All points must be added before RetainedPointIndices is read, because cells are
            // judged only on their complete contents.
            transientThinner.AddPoints(collectionToVoxelise);

            // Set the retained indices for the active set of indices
            m_IndicesToRetain = transientThinner.RetainedPointIndices.ToArray();
            // The property returns indices in ascending order, so the retained array comes out
            // sorted.
            m_NumberOfRetainedIndices = m_IndicesToRetain.Length;
            return true;
        }
    }
}
