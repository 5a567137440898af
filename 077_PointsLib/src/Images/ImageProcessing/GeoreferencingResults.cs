using MathsLib;
using PointsLib.Utility;
using System.Drawing;
using System.Linq;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents the results achieved from the georeferencing process, includes, target detection and control points
    /// georeferencing.
    /// </summary>
    public class GeoreferencingResults
    {
        /// <summary>
        /// Results from the target detection stage.
        /// </summary>
        private TargetDetection m_TargetDetectionResults;

        /// <summary>
        /// Results from the control point matching stage.
        /// </summary>
        private ControlPointMatching m_Matching;

        /// <summary>
        /// Results from the control point registration stage.
        /// </summary>
        private ControlPointRegistration m_Registration;

        #region Public properties

        /// <summary>
        /// Transformation matrix.
        /// </summary>
        public RealMatrix TransformationMatrix => m_Registration?.TransformationMatrix;

        /// <summary>
        /// Fine alignment matrix.
        /// </summary>
        public RealMatrix FineAlignmentMatrix => m_Registration?.FineAlignmentMatrix;

        /// <summary>.
        /// Coarse alignment matrix.
        /// </summary>
        public RealMatrix CoarseAlignmentMatrix => m_Registration?.CoarseAlignmentMatrix;

        /// <summary>
        /// If any targets have been found.
        /// </summary>
        public bool HaveAnyTargetsBeenFound => m_TargetDetectionResults != null && m_TargetDetectionResults.HaveAnyTargetsBeenFound;

        /// <summary>
        /// Detected target centroids.
        /// </summary>
        public I3DPointSet<I3DCoordinate> Centroids => m_TargetDetectionResults?.Centroids;

        /// <summary>
        /// Control point matches after the matching stage.
        /// </summary>
        public System.Collections.Generic.IList<PointMatchWithFitness> Matches => m_Matching?.Matches;

        /// <summary>
        /// Succesful target detection in the target detection process.
        /// </summary>
        public bool WasTargetDetectionSuccessful { get; private set; }

        /// <summary>
        /// Successful control point matching.
        /// </summary>
        public bool WasControlPointMatchingSuccessful { get; private set; }

        /// <summary>
        /// Successfull control point registration.
        /// </summary>
        public bool WasControlPointRegistrationSuccessful { get; private set; }

        /// <summary>
        /// Loaded control points from the file.
        /// </summary>
        public I3DPointSet<I3DNamedMonitoringPoint> TargetControlPoints;

        #endregion


        #region Public constructor

        /// <summary>
        /// Create an instance of the <see cref="GeoreferencingResults"/> class.
        /// </summary>
        /// <param name="targetDetectionResults"></param>
        /// <param name="matching"></param>
        /// <param name="registration"></param>
        /// <param name="wasTargetDetectionSuccessful"></param>
        /// <param name="wasControlPointMatchingSuccessful"></param>
        /// <param name="wasControlPointRegistrationSuccessful"></param>
        /// <param name="targetControlPoints"></param>
        public GeoreferencingResults(TargetDetection targetDetectionResults, ControlPointMatching matching, ControlPointRegistration registration,
            bool wasTargetDetectionSuccessful, bool wasControlPointMatchingSuccessful, bool wasControlPointRegistrationSuccessful, I3DPointSet<I3DNamedMonitoringPoint> targetControlPoints)
        {
            // Any stage object may be null when an earlier stage failed; the properties below use
            // null-conditional access for that reason.
            m_TargetDetectionResults = targetDetectionResults;
            m_Matching = matching;
            m_Registration = registration;
            WasTargetDetectionSuccessful = wasTargetDetectionSuccessful;
            WasControlPointMatchingSuccessful = wasControlPointMatchingSuccessful;
            WasControlPointRegistrationSuccessful = wasControlPointRegistrationSuccessful;
            TargetControlPoints = targetControlPoints;
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Get the raster created with the explicit detected targets.
        /// </summary>
        /// <param name="raster"></param>
        /// <returns>if a raster was able to be created</returns>
        public bool GetDetectedTargetsRaster(out Bitmap raster)
        {
            // Only detection results are needed, so this works even when matching or registration
            // failed.
            if (m_TargetDetectionResults != null)
            {
                raster = TargetDetectionExtensions.GetDetectedTargetsRaster(m_TargetDetectionResults);
                return true;
            }
            raster = null;
            return false;
        }

        /// <summary>
        /// Get the raster aligned with the georeferenced control points. I.e. the raster which will appear most like the control point raster.
        /// </summary>
        /// <param name="raster"></param>
        /// <returns>if a raster was able to be created</returns>
        public bool GetAlignedRaster(out Bitmap raster)
        {
            // Needs a completed registration; the control points are moved into the scan frame
            // with the pseudoinverse of the transformation, which maps scan to control
            // coordinates.
            if (TransformationMatrix != null && m_TargetDetectionResults != null)
            {
                // The pseudoinverse also copes with a matrix that is not exactly invertible.
                raster = TargetDetectionExtensions.GetDetectedAndLoadedTargetsRaster(m_TargetDetectionResults, TargetControlPoints.TransformBy(TransformationMatrix.Pseudoinverse()).AsI3DPointSet());
                return true;
            }
            raster = null;
            return false;
        }

        #endregion
    }
}
