/*
 * Thins point clouds on a grid as a licensed classifier whose parameters arrive as string
 * key/value pairs. GetGridParametersFromPipelineStrings checks and converts those pairs;
 * ThinByGrid uses it to build a processor, and ThinByGridParameterVerification uses it only to
 * validate. When the base class asks for FindRetainedIndices, ThinCloudData voxelises the active
 * points. Average retention builds one averaged point per occupied cell, written either over
 * existing active slots or appended after the original arrays. Every other retention type picks
 * one existing point per cell through GridPointThinnerFactory. Each successful parse also rewrites
 * the static RequiredDataTypes, which all instances share.
 */
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Linq;
using GarviTor.Classifiers;
using GarviTor.General.Extensions;
using GarviTor.General.Logging;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Utilities.Collections;
using GarviTor.VoxelMaps;

namespace GarviTor.Tools.CloudThinning.Common
{
    public class CloudThinningProcessor : LicensedClassifier<PointCloudData>
    {
        /// <summary>
        /// Dictionary key whose value must exactly match a PointRetentionType member name; the
        /// comparison is case-sensitive.
        /// </summary>
        private const string s_PointRetentionTypeId = "selection";
        /// <summary>
        /// Dictionary key whose value must match one of the GridType Description strings.
        /// </summary>
        private const string s_GridDimensionsId = "gridDimensions";
        /// <summary>
        /// Dictionary key whose value is parsed as the cell edge length.
        /// </summary>
        private const string s_GridSizeId = "gridSize";

        /// <summary>
        /// Starts as a one-element array holding the enum's default value. Each successful
        /// parameter parse replaces it; because it is static, the last successful parse decides it
        /// for every instance.
        /// </summary>
        public static LasPointDataTypes[] RequiredDataTypes { get; private set; } = new LasPointDataTypes[1];

        /// <summary>
        /// Classification given to every averaged point, both in the cloud and in the classifier's
        /// own array.
        /// </summary>
        private const byte s_DefaultClassification = 0;

        private readonly ThinningMethod m_ThinningMethod;
        private readonly PointRetentionType m_PointRetentionType;
        /// <summary>
        /// Set only by the density constructor; the grid constructor leaves both separations null.
        /// </summary>
        private readonly double? m_HorizontalSeparation;
        private readonly double? m_VerticalSeparation;
        /// <summary>
        /// Null when the density constructor is used. ThinCloudData reads it with .Value.
        /// </summary>
        private readonly double? m_GridSize;

        /// <summary>
        /// Deferred LINQ query: each Contains call re-runs Description() over every GridType value.
        /// </summary>
        private static readonly IEnumerable<string> m_ValidGridDimensionValues =
            ((GridType[]) typeof(GridType).GetEnumValues()).Select(o => o.Description());

        /// <summary>
        /// Grid-based processor; the method comes from the parsed grid dimension.
        /// </summary>
        private CloudThinningProcessor(PointRetentionType pointRetentionType, ThinningMethod thinningMethod,
            double gridSize, ClassifierParameters classifierParameters, Logger logger)
            : base(new CloudThinningToolInfo(), classifierParameters, logger)
        {
            m_ThinningMethod = thinningMethod;
            m_PointRetentionType = pointRetentionType;
            m_GridSize = gridSize;
        }

        /// <summary>
        /// Density-based processor; the method is fixed to Density and the grid size is left null.
        /// </summary>
        private CloudThinningProcessor(PointRetentionType pointRetentionType, double horizontalSeparation,
            double verticalSeparation, ClassifierParameters classifierParameters, Logger logger)
            : base(new CloudThinningToolInfo(), classifierParameters, logger)
        {
            m_ThinningMethod = ThinningMethod.Density;
            m_PointRetentionType = pointRetentionType;
            m_HorizontalSeparation = horizontalSeparation;
            m_VerticalSeparation = verticalSeparation;
        }

        /// <summary>
        /// Returns null rather than throwing when any parameter fails validation.
        /// </summary>
        public static CloudThinningProcessor ThinByGrid(Dictionary<string, string> parameterDefinitions, Logger logger)
        {
            if (!GetGridParametersFromPipelineStrings(parameterDefinitions, out var pointRetentionType, out var thinningMethod,
                out var gridSize, out var classifierParameters)) return null;
            return new CloudThinningProcessor(pointRetentionType, thinningMethod, gridSize, classifierParameters, logger);
        }

        public static bool ThinByGridParameterVerification(Dictionary<string, string> parameterPairs)
        {
            return GetGridParametersFromPipelineStrings(parameterPairs, out _, out _, out _, out _);
        }

        /// <summary>
        /// Needs all three thinning keys, each present with a non-empty value. Any other key is
        /// handed to ClassifierParameters, and any rejection there returns false. The out values
        /// are assigned before the first return so they hold on every path: Average, TwoDGrid, 0
        /// and an empty ClassifierParameters on failure.
        /// </summary>
        private static bool GetGridParametersFromPipelineStrings(Dictionary<string, string> parameterPairs,
            out PointRetentionType pointRetentionType, out ThinningMethod thinningMethod,
            out double gridSize, out ClassifierParameters classifierParameters)
        {
            var retentionTypes = System.Enum.GetNames(typeof(PointRetentionType));

            pointRetentionType = PointRetentionType.Average;
            thinningMethod = ThinningMethod.TwoDGrid;
            gridSize = 0;

            classifierParameters = new ClassifierParameters();

            var retentionEntry = "";
            var gridDimensionEntry = "";
            double? gridSizeEntry = null;

            // A null dictionary fails only after the out defaults are set.
            if (parameterPairs == null) return false;

            string parameterEntry = null;
            foreach (var parameterPair in parameterPairs)
            {
                // Check for txt-related errors
                if (string.IsNullOrEmpty(parameterPair.Key) || string.IsNullOrEmpty(parameterPair.Value)) return false;

                if (parameterPair.Key == s_PointRetentionTypeId)
                {
                    // Only exact enum names pass, so the later Enum.TryParse never sees a numeric
                    // or unknown string.
                    if (!retentionTypes.Contains(parameterPair.Value)) return false;
                    retentionEntry = parameterPair.Value;
                    continue;
                }

                if (parameterPair.Key == s_GridDimensionsId)
                {
                    if (!m_ValidGridDimensionValues.Contains(parameterPair.Value)) return false;
                    gridDimensionEntry = parameterPair.Value;
                    continue;
                }

                if (parameterPair.Key == s_GridSizeId)
                {
                    // Zero and negative sizes are not rejected here.
                    if (!double.TryParse(parameterPair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var val)) return false;
                    gridSizeEntry = val;
                    continue;
                }

                // Every key other than the three above must be accepted by ClassifierParameters,
                // or the whole set is rejected.
                if (!classifierParameters.SetParameterFromFileStrings(parameterPair, out parameterEntry)) return false;
            }

            // A missing key leaves its entry empty or null, so all three are required.
            if (string.IsNullOrEmpty(retentionEntry) || string.IsNullOrEmpty(gridDimensionEntry) ||
                gridSizeEntry == null) return false;

            // The return value is ignored because the name was already checked against the enum's
            // names.
            System.Enum.TryParse(retentionEntry, out pointRetentionType);
            // Averaging needs GPS time, intensity and RGB as well as XYZ; every other type needs
            // XYZ only.
            RequiredDataTypes = DataThinningUtilities.RequiredDataTypes(pointRetentionType);
            // TwoD only seeds the ref argument; the description was already checked against the
            // GridType descriptions above.
            var gridType = GridType.TwoD;
            gridDimensionEntry.EnumValueFromDescription(ref gridType);
            thinningMethod = DataThinningUtilities.GridTypeToThinningMethod(gridType);
            gridSize = gridSizeEntry.Value;
            return true;
        }


        /// <summary>
        /// Override the base classifier calls to get the indices to keep; it delegates to
        /// ThinCloudData.
        /// </summary>
        protected override bool FindRetainedIndices(ref PointCloudData cloudPoints, out string errorMessage)
        {
            return ThinCloudData(ref cloudPoints, out errorMessage);
        }

        /**<summary>Checks for valid thinning options for the specified ThinningMethod.</summary>
         *  <param name="thinningMethod">The ThinningMethod to check the options for.</param>
         *  <param name="haveHorizontalSeparation">Whether a value for thinning by Density was defined.</param>
         *  <param name="haveVerticalSeparation">Whether a value for vertically thinning by Density was defined.</param>
         *  <param name="haveGridSize">Whether a value for thinning by Grid was defined.</param>
         *  <param name="errorMessage">An error will be output here if there are not sufficient values defined for the requested thinning method.</param>
         *  <returns>True if the option values are enough to be used as-is for thinning, false if not.</returns>
         */
        public static bool CheckOptionsForMethod(ThinningMethod thinningMethod, bool haveHorizontalSeparation,
            bool haveVerticalSeparation, bool haveGridSize, out string errorMessage)
        {
            errorMessage = "";

            // The default branch is reached only by values outside the three declared members,
            // such as an integer cast to the enum.
            switch (thinningMethod)
            {
                case ThinningMethod.Density:
                    if (!haveHorizontalSeparation || !haveVerticalSeparation)
                    {
                        errorMessage =
                            "Cannot perform density-based thinning without horizontal and vertical separation limits.";
                        return false;
                    }

                    break;
                // Both grid methods need only the grid size; the separation flags are ignored for
                // them.
                case ThinningMethod.TwoDGrid:
                case ThinningMethod.ThreeDGrid:
                    if (!haveGridSize)
                    {
                        errorMessage = "Cannot perform grid-based thinning without a grid size.";
                        return false;
                    }

                    break;
                default:
                    errorMessage = "Unrecognised thinning method requested.";
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Fills m_IndicesToRetain and m_NumberOfRetainedIndices for the base class. Average
        /// retention may also rewrite or grow the cloud arrays passed by reference.
        /// </summary>
        private bool ThinCloudData(ref PointCloudData cloudPoints, out string errorMessage)
        {
            errorMessage = "";

            m_Logger?.Info("Thinning data....");

            // Builds a working array holding only the active points; a thinner's point index is a
            // position within ActiveIndices, not within the cloud.
            var cloud = PointCloudPointArrayWithIndices.CreatePointCloudPointArray(
                cloudPoints.XValues, cloudPoints.YValues, cloudPoints.ZValues, m_Classifier.ActiveIndices,
                m_Classifier.ActiveIndicesCount);
            // Throws InvalidCastException for Density, since only the two grid methods map to a
            // GridType.
            var gridType = DataThinningUtilities.ThinningMethodToGridType(m_ThinningMethod);

            var numberOfPoints = m_Classifier.ActiveIndicesCount;

            // Averaging creates new points instead of choosing among existing ones, so it needs
            // the full attribute arrays and a separate path.
            if (m_PointRetentionType == PointRetentionType.Average)
            {
                // Receives the whole cloud and the active index list so that each cell can average
                // GPS time, intensity and RGB as well as position.
                var pointThinner = new AverageAsGoThinner(cloud.Extents, m_GridSize.Value, cloudPoints,
                    m_Classifier.ActiveIndices, numberOfPoints, gridType);
                pointThinner.AddPoints(cloud);
                var averagedGridData = pointThinner.GetGrid();
                // One averaged point per occupied cell.
                var newPointCount = averagedGridData.Count;
                var originalCount = cloudPoints.XValues.Length;
                var oldNumberOfPoints = m_Classifier.ActiveIndicesCount;

                // In-place mode overwrites the first N active slots, where N is the number of
                // occupied cells. Example: 1000 active points falling in 40 cells overwrite
                // ActiveIndices[0] to ActiveIndices[39]. N cannot exceed the active count because
                // every cell holds at least one point.
                if (m_Parameters.RejectPointMethod == RejectPointHandling.ReClassifyWithinCloud)
                {
                    // Keeps the interpolated flags the same length as the point arrays so they
                    // share indices.
                    if (m_InterpolatedData.Length != cloudPoints.XValues.Length)
                        System.Array.Resize(ref m_InterpolatedData, cloudPoints.XValues.Length);

                    double averageX = 0, averageY = 0, averageZ = 0, averageGpsTime = 0;
                    ushort averageIntensity = 0;
                    ushort[] averageRGB = null;

                    var newIndex = 0;
                    foreach (var averagedGridDatum in averagedGridData)
                    {
                        averagedGridDatum.Value.GetAverage(ref averageX, ref averageY, ref averageZ,
                            ref averageIntensity, ref averageGpsTime, ref averageRGB);
                        var indexToSubstitute = m_Classifier.ActiveIndices[newIndex];
                        cloudPoints.XValues[indexToSubstitute] = averageX;
                        cloudPoints.YValues[indexToSubstitute] = averageY;
                        cloudPoints.ZValues[indexToSubstitute] = averageZ;
                        cloudPoints.GpsTime[indexToSubstitute] = averageGpsTime;
                        cloudPoints.Intensity[indexToSubstitute] = averageIntensity;
                        // Copies three channels into the point's existing RGB array.
                        System.Array.Copy(averageRGB, cloudPoints.RGB[indexToSubstitute], 3);
                        cloudPoints.Classifications[indexToSubstitute] = s_DefaultClassification;
                        m_Classifier.Classifications[indexToSubstitute] = s_DefaultClassification;
                        // Flags the slot as a synthesised point rather than a measured one.
                        m_InterpolatedData[indexToSubstitute] = true;

                        ++newIndex;
                    }

                    m_NumberOfRetainedIndices = newIndex;

                    // Retains positions 0 to N-1, which are exactly the slots just overwritten.
                    m_IndicesToRetain = Enumerable.Range(0, m_NumberOfRetainedIndices).ToArray();
                }
                else
                {
                    // Append mode keeps all original points and adds the averaged ones after them.
                    // Example: 5000 originals and 40 cells give length 5040, with new points at
                    // 5000 to 5039.
                    var newArrayLength = originalCount + newPointCount;

                    // Checked before any array is resized, so on this failure the cloud is left
                    // unchanged.
                    if (newArrayLength > (int) CollectionUtilities.MaximumPointsInAList)
                    {
                        errorMessage =
                            "Too many averaged points to add to the existing point cloud. Choose a different thinning method, larger grid size or to remove instead of reclassify.";
                        return false;
                    }

                    var originalLength = originalCount;
                    var totalNew = originalLength + newPointCount;
                    if (m_InterpolatedData.Length != newArrayLength) System.Array.Resize(ref m_InterpolatedData, totalNew);


                    // The point arrays and the classifier's storage both grow by the same count,
                    // keeping their indices aligned.
                    cloudPoints.ResizeArrays(newArrayLength);
                    m_Classifier.AddNewData(newPointCount);

                    double averageX = 0, averageY = 0, averageZ = 0, averageGpsTime = 0;
                    ushort averageIntensity = 0;
                    ushort[] averageRGB = null;

                    var newIndex = originalLength;
                    foreach (var averagedGridDatum in averagedGridData)
                    {
                        averagedGridDatum.Value.GetAverage(ref averageX, ref averageY, ref averageZ,
                            ref averageIntensity, ref averageGpsTime, ref averageRGB);
                        var indexToSubstitute = newIndex;
                        cloudPoints.XValues[indexToSubstitute] = averageX;
                        cloudPoints.YValues[indexToSubstitute] = averageY;
                        cloudPoints.ZValues[indexToSubstitute] = averageZ;
                        cloudPoints.GpsTime[indexToSubstitute] = averageGpsTime;
                        cloudPoints.Intensity[indexToSubstitute] = averageIntensity;
                        System.Array.Copy(averageRGB, cloudPoints.RGB[indexToSubstitute], 3);
                        cloudPoints.Classifications[indexToSubstitute] = s_DefaultClassification;
                        m_Classifier.Classifications[indexToSubstitute] = s_DefaultClassification;
                        m_InterpolatedData[indexToSubstitute] = true;

                        ++newIndex;
                    }

                    // Only the appended averaged points are retained.
                    m_NumberOfRetainedIndices = newPointCount;
                    m_IndicesToRetain = Enumerable.Range(oldNumberOfPoints, m_NumberOfRetainedIndices).ToArray();
                }

                return true;
            }

            // Every non-average type keeps one existing point per cell; the grid size is the cell
            // edge length.
            var thinner = GridPointThinnerFactory.CreateGridThinner(m_PointRetentionType, cloud.Extents, m_GridSize.Value,
                numberOfPoints, gridType);
            thinner.AddPoints(cloud);
            // Copied to an array so the thinner's lazy sequence is evaluated once.
            m_IndicesToRetain = thinner.RetainedPointIndices.ToArray();
            m_NumberOfRetainedIndices = m_IndicesToRetain.Length;

            return true;
        }
    }
}
