using System.Collections.Generic;
using System.Globalization;

using GarviTor.General.Logging;
using GarviTor.Classifiers;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.PCL;
using GarviTor.Licensing.Utilities;

namespace GarviTor.Tools.RadiusOutlierFilter.Common {
    /// <summary>
    /// This class gives the radius outlier filter processor. This filter removes outlier by testing the 
    /// number of points within a defined radius from a given point and retaining all the points that fulfill this 
    /// criteria. This filter is a point cloud (PCL) filter.
    /// </summary>
    public class RadiusOutlierFilterProcessor : LicensedClassifier<PointCloudData> {
        /// <summary>
        /// The required data types for the radius outlier filter tool.
        /// </summary>
        public static readonly LasPointDataTypes[] RequiredDataTypes = new LasPointDataTypes[1];

        /// <summary>
        /// Radius of searching space.
        /// </summary>
        private readonly double m_NeighboursSearchRadius;

        /// <summary>
        /// Minimum of neighbour allowed within the searching space.
        /// </summary>
        private readonly int m_MininmumNeighbours;


        /// <summary>
        /// Private constructor for Radius Outlier Filter Processor.
        /// </summary>
        /// <param name="neighboursSearchRadius">Radius.</param>
        /// <param name="mininmumNeighbours">Minimum of neighbour.</param>
        /// <param name="classifierParameters">Parameters required for a classifier tool.</param>
        /// <param name="logger">Reports information about the progress of the algorithm or errors.</param>
        private RadiusOutlierFilterProcessor(
            double neighboursSearchRadius,
            int mininmumNeighbours,
            ClassifierParameters classifierParameters,
            Logger logger)
            : base(new RadiusOutlierFilterToolInfo(), classifierParameters, logger) {
            m_NeighboursSearchRadius = neighboursSearchRadius;
            m_MininmumNeighbours = mininmumNeighbours;
        }


        /// <summary>
        /// A method to create Radius Outlier Filter processor class from provided parameters.
        /// </summary>
        /// <param name="parameterDefinitions">Parameters.</param>
        /// <param name="logger">Reports information about the progress of the algorithm or errors.</param>
        /// <returns></returns>
        public static RadiusOutlierFilterProcessor CreateRadiusOutlierFilter(
            Dictionary<string, string> parameterDefinitions,
            Logger logger) {
            // A null return means the settings failed validation; callers must check for null
            // rather than expect an exception.
            if (!GetParametersFromPipelineStrings(
                parameterDefinitions,
                out double radius,
                out int neighbours,
                out ClassifierParameters classifierParameters)) {
                return null;
            }
            return new RadiusOutlierFilterProcessor(
                radius, neighbours, classifierParameters, logger);
        }


        /// <summary>
        /// A method to verify the Radius Outlier Filter's parameters.
        /// </summary>
        /// <param name="parameterPairs">Parameters.</param>
        /// <returns></returns>
        public static bool RadiusOutlierFilterParameterVerification(
            Dictionary<string, string> parameterPairs) {
            // Runs the same parsing as construction and discards the values, so verification and
            // creation always accept the same settings.
            return GetParametersFromPipelineStrings(
                    parameterPairs,
                    out double _,
                    out int _,
                    out ClassifierParameters _);
        }


        /// <summary>
        /// A method to extract parameters from provided parameter pairs.
        /// </summary>
        /// <param name="parameterPairs">Parameters.</param>
        /// <param name="radius">Radius.</param>
        /// <param name="neighbours">Minimum of neighbour.</param>
        /// <param name="classifierParameters">Parameters required for a classifier tool.</param>
        /// <returns></returns>
        private static bool GetParametersFromPipelineStrings(
            Dictionary<string, string> parameterPairs,
            out double radius,
            out int neighbours,
            out ClassifierParameters classifierParameters) {

            // Out values are set first so every early false return still leaves them defined;
            // callers must ignore them when false is returned.
            radius = 0.0;
            neighbours = 0;
            double? tempSearchRadius = null;
            int? tempNeighbours = null;

            // A fresh instance is created before the null check so the out parameter is assigned
            // on every path.
            classifierParameters = new ClassifierParameters();

            if (parameterPairs == null) {
                return false;
            }

            string parameterError = null;

            // set local radius and minimum number of points parameters from the file strings
            foreach (KeyValuePair<string, string> parameter in parameterPairs) {
                // Any pair with an empty key or value rejects the whole set, including pairs meant
                // for the classifier parameters, so one blank entry disables the filter.
                if (string.IsNullOrEmpty(parameter.Key) || string.IsNullOrEmpty(parameter.Value)) {
                    return false;
                }
                switch (parameter.Key) {
                    case "radius":
                        // Read the radius            
                        if (!double.TryParse(parameter.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double tempSearchRadiu)) {
                            return false;
                        }
                        // Zero and negative radii are rejected, so a parsed radius is always
                        // strictly positive; NaN compares false here and is not caught by this
                        // test.
                        if (tempSearchRadiu <= 0.0) {
                            return false;
                        }
                        // A repeated key cannot occur in a dictionary, so each value is assigned
                        // at most once.
                        tempSearchRadius = tempSearchRadiu;
                        break;
                    case "neighbours":
                        // Read the minimum number of neighbours            
                        if (!int.TryParse(parameter.Value, out int tempNeighbour)) {
                            return false;
                        }
                        // At least one neighbour is required; for example "0" or "-3" fails, while
                        // "1" keeps any point with a single neighbour inside the radius.
                        if (tempNeighbour < 1) {
                            return false;
                        }
                        tempNeighbours = tempNeighbour;
                        break;
                    default:
                        // Keys other than radius and neighbours are passed to the shared
                        // classifier settings, and a key those settings reject also fails the
                        // whole set.
                        if (!classifierParameters.SetParameterFromFileStrings(
                            parameter, out parameterError)) {
                            return false;
                        }
                        break;
                }
            }

            // Both keys are mandatory even though other keys are optional; a dictionary missing
            // either one is rejected here, after every pair has been checked.
            if (tempSearchRadius == null || tempNeighbours == null) {
                return false;
            }

            radius = tempSearchRadius.Value;
            neighbours = tempNeighbours.Value;

            return true;
        }


		/// <summary>
		/// A method to get the retained indices from the RadiusOutlier filter algorithm.
		/// </summary>
		/// <param name="cloudPoints">Point cloud.</param>
		/// <param name="errorMessage">Error message if the process fails.</param>
		/// <returns></returns>
		protected override bool FindRetainedIndices(
            ref PointCloudData cloudPoints, out string errorMessage) {

            errorMessage = null;

            // Start filtering
            m_Logger?.Info("Starting filtering...");
            // A new wrapper is built per call and disposed below, so native resources are not kept
            // between runs.
            RadiusOutlierFilterWrapper radiusOutlierFilter = new RadiusOutlierFilterWrapper(
                m_NeighboursSearchRadius,
                m_MininmumNeighbours);
            // Only the classifier's active indices are tested, and the retained indices and their
            // count are written back into the base class fields.
            bool success = radiusOutlierFilter.ApplyFilter(
                cloudPoints.XValues,
                cloudPoints.YValues,
                cloudPoints.ZValues,
                m_Classifier.ActiveIndices,
                m_Classifier.ActiveIndicesCount,
                m_Logger == null ? null : new PCLFilter.MessageReporter(m_Logger.Info),
                null,
                ref m_IndicesToRetain,
                ref m_NumberOfRetainedIndices,
                ref errorMessage);

            // Release the memory
            radiusOutlierFilter.Dispose();

            // On failure the error message comes from the wrapper and is returned unchanged to the
            // caller.
            if (!success) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// This class gives the metadata for the Radius Outlier Filter Tool.
    /// </summary>
    public class RadiusOutlierFilterToolInfo : ApplicationLicenceInfo {
        /// <summary>
        /// Radius Outlier Filter title.
        /// </summary>
        public override string ApplicationTitle {
            get { return "GarviTor Radius Outlier Filter Tool"; }
        }

        /// <summary>
        /// Radius Outlier Filter identifier
        /// </summary>
        public override WibuLicensing.Product WibuProduct {
            get { return WibuLicensing.Product.RadiusOutlierFilter; }
        }

        /// <summary>
        /// VELNONOR Scene product description.
        /// </summary>
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription {
            // Resolved on every access rather than cached.
            get { return VelnonorLicensing.GetLatestSceneProductDescription(); }
        }
    }
}
