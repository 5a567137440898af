/*
 * Runs georeferencing as three ordered stages: detecting targets in the intensity points, matching
 * their centroids to the named control points, and registering those matches into a transform. A
 * stage runs only if the one before it succeeded and the token is not cancelled. The first failure
 * stops the run and returns a results object with every stage output made so far and a success
 * flag per stage. The same minimum count sets both how many targets detection needs and how many
 * matches matching needs.
 */
using PointsLib.Localisation;
using PointsLib.Utility;
using System.Threading;
using UtilitiesLib;
using UtilitiesLib.Logs;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents an object that can be used to georeference intensity image to a point cloud.
    /// </summary>
    public class Georeferencing
    {
        /// <summary>
        /// Default minimum number of control targets required for the georeferencing to be successful.
        /// </summary>
        public int MinimumNumberOfDetectedTargetsRequired { get; set; } = 4;

        /// <summary>
        /// Target detection options.
        /// </summary>
        public TargetDetectionOptions DetectionOptions { get; set; } = new TargetDetectionOptions();

        #region Public methods

        /// <summary>
        /// Georeference the points using the georeferenced control points.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="results"></param>
        /// <returns>if the points were georeferenced successfully</returns>
        public bool TryGeoreferencePointCloud(I3DPointSet<I3DIntensityPoint> points, I3DPointSet<I3DNamedMonitoringPoint> georeferencedControlPoints, CancellationToken cancellationToken, out GeoreferencingResults results, out string error)
        {
            // The flags start false and are set only after a stage passes, so results built on an
            // early exit show exactly which stages completed.
            bool wasTargetDetectionSuccessful = false;
            bool wasControlPointMatchingSuccessful = false;
            bool wasControlPointRegistrationSuccessful = false;
            // A stage that never ran leaves its output null here, and the matching property of the
            // results then reads null.
            TargetDetection targetDetection = null;
            ControlPointMatching matching = null;
            ControlPointRegistration registration = null;

            // Cancellation is checked first and short-circuits the stage, leaving the cancellation
            // message in error. With the default minimum of 4, three detected centroids fail here.
            if (CheckCancellation(cancellationToken, out error) || !GeoreferencingMethods.TryDetectTargets(points, DetectionOptions, out targetDetection, out error, MinimumNumberOfDetectedTargetsRequired))
            {
                results = new GeoreferencingResults(targetDetection, matching, registration, wasTargetDetectionSuccessful, wasControlPointMatchingSuccessful, wasControlPointRegistrationSuccessful, georeferencedControlPoints);
                return false;
            }
            wasTargetDetectionSuccessful = true;

            // The token also goes into matching, so a cancel during matching is reported as
            // cancellation, not as too few matches.
            if (CheckCancellation(cancellationToken, out error) || !GeoreferencingMethods.TryMatchControlPoints(cancellationToken, georeferencedControlPoints, targetDetection.Centroids, out matching, out error, MinimumNumberOfDetectedTargetsRequired))
            {
                results = new GeoreferencingResults(targetDetection, matching, registration, wasTargetDetectionSuccessful, wasControlPointMatchingSuccessful, wasControlPointRegistrationSuccessful, georeferencedControlPoints);
                return false;
            }
            wasControlPointMatchingSuccessful = true;

            if (CheckCancellation(cancellationToken, out error) || !GeoreferencingMethods.TryControlPointAlignment(matching.Matches, out registration, out error))
            {
                results = new GeoreferencingResults(targetDetection, matching, registration, wasTargetDetectionSuccessful, wasControlPointMatchingSuccessful, wasControlPointRegistrationSuccessful, georeferencedControlPoints);
                return false;
            }
            wasControlPointRegistrationSuccessful = true;

            results = new GeoreferencingResults(targetDetection, matching, registration, wasTargetDetectionSuccessful, wasControlPointMatchingSuccessful, wasControlPointRegistrationSuccessful, georeferencedControlPoints);
            return true;
        }

        #endregion


        #region Private method

        /// <summary>
        /// True means stop. Otherwise error is emptied so the out value is always set before the
        /// next stage's call overwrites it.
        /// </summary>
        private bool CheckCancellation(CancellationToken cancellationToken, out string error)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                error = ErrorStrings.GEOREFERENCING_CANCELLED;
                return true;
            }
            error = string.Empty;
            return false;
        }

        #endregion
    }
}
