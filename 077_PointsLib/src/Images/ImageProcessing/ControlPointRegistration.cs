/*
 * Computes the transformation that carries the comparison points of matched control points onto
 * their reference points. Each point set is first moved by its own GetTranslationToOrigin offset.
 * A coarse alignment then comes from ScanToScan.XYPlaneAlignmentBasedOnAngularDifferences, and ICP
 * refines it. The parts are combined with the translations into CoarseAlignmentMatrix,
 * FineAlignmentMatrix and TransformationMatrix. The result is kept only if the transformed
 * comparison points lie within MaxMatchingDistance of their partners by RMSE on each axis and
 * overall; other failures return false with a generic alignment error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UtilitiesLib.Logs;
using PointsLib.Monitoring;
using PointsLib.PointCloudManipulation;
using PointsLib.Utility;
using GarviTor.Spatial;
using GarviTor.Spatial.ICP;
using UtilitiesLib.Extensions;
using PointsLib.Localisation;
using MathsLib;

namespace PointsLib.Images.ImageProcessing
{
    public class ControlPointRegistration
    {
        protected IList<IMonitorable> m_ReferenceControlPoints;
        protected IList<IMonitorable> m_ComparisonControlPoints;

        /// <summary>
        /// Source tag for this class's log entries.
        /// </summary>
        private string s_Source = "ControlPointRegistration"; 

		public RealMatrix FineAlignmentMatrix { get; private set; }
        public RealMatrix CoarseAlignmentMatrix { get; private set; }
        public RealMatrix TransformationMatrix { get; private set; }
        /// <summary>
        /// Upper bound on every RMSE that VerifyTransformationMatrix checks.
        /// </summary>
        public double MaxMatchingDistance { get; set; } = 0.1;

        public ControlPointRegistration() { }


        /// <summary>
        /// Throws on null or empty input; any other failure, including an exception inside, returns
        /// false with COULD_NOT_ALIGN_TARGETS. The matrix properties are set before verification,
        /// so after a failure they may hold values from this call or an earlier one.
        /// </summary>
        public bool TryRegister(IList<PointMatchWithFitness> pointMatches, out string errorMessage)
        {
            if (pointMatches == null) throw new ArgumentNullException("pointMatches");
            if (!pointMatches.Any()) throw new ArgumentException("pointMatches", locals.SET_EMPTY);

            // Each match yields one point in each list at the same index, so the two lists stay
            // paired by position.
            m_ReferenceControlPoints = pointMatches.Select(x => MonitoringPointFactory.CreateMonitoringPoint(x.ReferencePoint.X, x.ReferencePoint.Y, x.ReferencePoint.Z)).ToList<IMonitorable>();
            m_ComparisonControlPoints = pointMatches.Select(x => MonitoringPointFactory.CreateMonitoringPoint(x.ComparisonPoint.X, x.ComparisonPoint.Y, x.ComparisonPoint.Z)).ToList<IMonitorable>();

            //This should move an average point to [0,0,0]
            try
            {
                //This is a pure translation
                var translation = m_ReferenceControlPoints.GetTranslationToOrigin();
                RealMatrix translationToOrigin = translation.ToTransformationMatrix();
                // Negated reference translation; it moves aligned results back to the reference
                // position.
                RealMatrix translationBackFromOrigin = (translation * -1).ToTransformationMatrix();

                //This is a pure translation
                var translation2 = m_ComparisonControlPoints.GetTranslationToOrigin();
                // The comparison set gets its own translation and needs no inverse, because
                // results end at the reference position.
                RealMatrix translationToOrigin2 = translation2.ToTransformationMatrix();


                var referencePoints = m_ReferenceControlPoints.TransformBy(translationToOrigin).AsI3DPointSet<IMonitorable>();
                var comparisonPoints = m_ComparisonControlPoints.TransformBy(translationToOrigin2).AsI3DPointSet<IMonitorable>();

                if (!PerformAlignment(referencePoints, comparisonPoints, out RealMatrix courseAlignment, out RealMatrix fineAlignment, out errorMessage))
                {
                    // The detailed reason is logged and then replaced by the generic message.
                    Logger.Log("Registration failed: " + errorMessage, s_Source, ApplicationLogType.Error);
                    errorMessage = Localisation.ErrorStrings.COULD_NOT_ALIGN_TARGETS; 
                    return false;
                }

                // Reading right to left, comparison points move by their own translation, get the
                // coarse alignment and then move to the reference position.
                CoarseAlignmentMatrix = translationBackFromOrigin * courseAlignment * translationToOrigin2;
                FineAlignmentMatrix = translationBackFromOrigin * fineAlignment * translationToOrigin;

                // translationToOrigin times translationBackFromOrigin cancels inside this product,
                // so it equals translationBackFromOrigin × fineAlignment × courseAlignment ×
                // translationToOrigin2, which applies the coarse and then the fine step to the
                // moved comparison points.
                TransformationMatrix = FineAlignmentMatrix * CoarseAlignmentMatrix;
                if ( !VerifyTransformationMatrix(pointMatches, TransformationMatrix, MaxMatchingDistance))
                {
                    errorMessage = Localisation.ErrorStrings.COULD_NOT_ALIGN_TARGETS;
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Any exception in the pipeline is reported and turned into a false return.
                ExceptionLogger.ReportAndLogException(ex, true);
                errorMessage = Localisation.ErrorStrings.COULD_NOT_ALIGN_TARGETS;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The coarse step aligns the moved comparison set to the moved reference set, and ICP then
        /// runs on the reference points and the coarse-aligned points, so fineAlignment corrects on
        /// top of the coarse result.
        /// </summary>
        private bool PerformAlignment(I3DPointSet<IMonitorable> referencePoints, I3DPointSet<IMonitorable> comparisonPoints, out RealMatrix courseAlignment, out RealMatrix fineAlignment,out string errorMessage)
        {
            IScanToScanAlignmentMethodology<IMonitorable> alignmentMethod = new ScanToScan.XYPlaneAlignmentBasedOnAngularDifferences();
            var courseAlignmentPointSet = alignmentMethod.AlignPointsWithReference(referencePoints, comparisonPoints);
            courseAlignment = courseAlignmentPointSet.TransformationMatrix;
            //Adjust the control targets to include rough alignment
            if (!FineAlignment(referencePoints.ToList(),
                            courseAlignmentPointSet.Select(x => x).AsI3DPointSet<IMonitorable>(),
                            out fineAlignment,
                            out errorMessage))
            {
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }

        private bool FineAlignment(IList<IMonitorable> referenceControlPoints, I3DPointSet<I3DCoordinate> comparisonControlPoints,
                                    out RealMatrix fineTransformationMatrix, out string errorMessage)
		{
            errorMessage = "";
			// Rigid ICP with very tight convergence tolerances and at most 1000 iterations.
			ICPOptions alignmentOptions = ICPOptions.CreateDefaultICPOptions(EstimationType.Rigid_TranslationAndRotation);
            alignmentOptions.FitnessEpsilon = 0.00001;
            alignmentOptions.TranslationEpsilon = 0.000000000001;
            alignmentOptions.RotationEpsilon = 0.000000000001;
            alignmentOptions.MaxIterations = 1000;

			// Coordinates are passed as separate X, Y and Z arrays; a false return means ICP did
			// not converge, and the out matrix is set to null.
			if (!GarviTor.Spatial.PCL.DllWrapper.ICP3D(referenceControlPoints.Select(x => x.X).ToArray(),
                                                    referenceControlPoints.Select(x => x.Y).ToArray(),
                                                    referenceControlPoints.Select(x => x.Z).ToArray(),
                                                   comparisonControlPoints.Select(x => x.X).ToArray(),
                                                   comparisonControlPoints.Select(x => x.Y).ToArray(),
                                                   comparisonControlPoints.Select(x => x.Z).ToArray(),
                                                   alignmentOptions, out ICPResults fineRegistraiton,
                                                   false))
            {
				fineTransformationMatrix = null;
                errorMessage = Localisation.ErrorStrings.ICP_FINE_REGISTRATION_DID_NOT_CONVERGE;
				return false;
			}
			fineTransformationMatrix = fineRegistraiton.Transformation.ToTransformationMatrix();
            return true;
		}

        /// <summary>
        /// Applies the matrix to the comparison side of each original match and requires the X, Y,
        /// Z and overall RMSE each to be at most the given distance; with 0.1, RMSEs of 0.05, 0.08
        /// and 0.12 fail on Z.
        /// </summary>
        private bool VerifyTransformationMatrix(IEnumerable<PointMatchWithFitness> pointMatches, RealMatrix transformationMatrix, double minimumSeperationDistance)
        {
            var transPointMatches = pointMatches.TransformComparisonBy(transformationMatrix).AsCorrespondingPointSet3D();
            var withInToleranceX = transPointMatches.XdeltaRMSE <= minimumSeperationDistance;
            var withInToleranceY = transPointMatches.YdeltaRMSE <= minimumSeperationDistance;
            var withInToleranceZ = transPointMatches.ZdeltaRMSE <= minimumSeperationDistance;
            var withInToleranceTotal = transPointMatches.OverallRMSE <= minimumSeperationDistance;
            return withInToleranceX && withInToleranceY && withInToleranceZ && withInToleranceTotal;
        }
    }
}
