using PointsLib.Localisation;
using System.Collections.Generic;
using System.Threading;
using UtilitiesLib;
using UtilitiesLib.Logs;

namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Contains generic method required for the process of target detection, georeferencing and making the target raster (intensity image).
    /// </summary>
    public static class GeoreferencingMethods
    {
        /// <summary>
        /// Min required number of target detected in the point cloud
        /// </summary>
        private const int s_DefaultMinimumNumberOfTargetsRequired = 4;

        /// <summary>
        /// Detect targets in the point cloud.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="options"></param>
        /// <param name="targetDetectionResults"></param>
        /// <param name="error"></param>
        /// <param name="minimumNumberOfDetectedTargetsRequired"></param>
        /// <returns>if the targets were detected successful</returns>
        public static bool TryDetectTargets(I3DPointSet<I3DIntensityPoint> points, TargetDetectionOptions options, out TargetDetection targetDetectionResults, out string error, int minimumNumberOfDetectedTargetsRequired = s_DefaultMinimumNumberOfTargetsRequired)
        {
            // Constructing the detection object runs the detection; the out value is set even on
            // failure so partial results can be reported.
            targetDetectionResults = new TargetDetection(options, points);

            //check if no target was detected in the point cloud
            if (!targetDetectionResults.HaveAnyTargetsBeenFound)
            {
                error = ErrorStrings.NO_TARGETS_COULD_BE_DETECTED_RASTER;
                return false;
            }

            //check if the minimum number of targets required were detected
            if (targetDetectionResults.Centroids.Count < minimumNumberOfDetectedTargetsRequired)
            {
                error = string.Format(ErrorStrings.NOT_ENOUGH_TARGETS_WERE_DETECTED, minimumNumberOfDetectedTargetsRequired);
                return false;
            }

            error = string.Empty;
            return true;
        }

        /// <summary>
        /// Match the control points with the cloud points.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="loadedControlPoints"></param>
        /// <param name="detectedControlPoints"></param>
        /// <param name="controlPointMatching"></param>
        /// <param name="error"></param>
        /// <param name="minimumNumberOfMatchesRequired"></param>
        /// <returns>if the control points were matched successfully</returns>
        public static bool TryMatchControlPoints(CancellationToken cancellationToken, I3DPointSet<I3DNamedMonitoringPoint> loadedControlPoints, I3DPointSet<I3DCoordinate> detectedControlPoints, out ControlPointMatching controlPointMatching, out string error, int minimumNumberOfMatchesRequired = s_DefaultMinimumNumberOfTargetsRequired)
        {
            controlPointMatching = new ControlPointMatching() { MinimumControlPoints = minimumNumberOfMatchesRequired };
            if (!controlPointMatching.MatchPoints(loadedControlPoints, detectedControlPoints, out error, cancellationToken))
            {
                // The matcher's own error is logged before being replaced with a user-facing
                // message, so the detail is kept only in the log.
                Logger.Log(error, nameof(GeoreferencingMethods), ApplicationLogType.Error);

                // Cancellation during matching also makes matching fail, so the token is checked
                // to report cancellation instead of too few matches.
                if (cancellationToken.IsCancellationRequested)
                {
                    error = ErrorStrings.GEOREFERENCING_CANCELLED;
                }
                else
                {
                    error = ErrorStrings.TOO_FEW_TARGETS_COULD_BE_REGISTERED;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Align the matched control points.
        /// </summary>
        /// <param name="pointMatches"></param>
        /// <param name="controlPointRegistration"></param>
        /// <param name="error"></param>
        /// <returns>if the control points were aligned successfully</returns>
        public static bool TryControlPointAlignment(IList<PointMatchWithFitness> pointMatches, out ControlPointRegistration controlPointRegistration, out string error)
        {
            controlPointRegistration = new ControlPointRegistration();
            // The registration object is returned through the out value even on failure, with the
            // error from the registration left unchanged.
            if (!controlPointRegistration.TryRegister(pointMatches, out error))
            {
                return false;
            }
            return true;
        }
    }
}
