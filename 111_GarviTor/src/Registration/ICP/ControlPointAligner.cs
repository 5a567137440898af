/*
 * Estimates a rigid transform that brings comparison control points onto matched reference control
 * points, and applies it to the full comparison point set and, optionally, to a second comparison
 * list. Both matched sets are first centred. A coarse rotation about Z comes from averaging the
 * per-pair angle differences, and a coarse translation comes from the mean offset. A
 * point-to-plane ICP run through the native wrapper then refines the result. The centring, coarse
 * step, ICP result and final re-offset are applied in that order and composed into one 4x4 matrix.
 * The coarse-only entry point turns an ICP failure into success with a flag, provided
 * coarse-aligned points were produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.ICP;
using GarviTor.Spatial.PCL;
using GarviTor.Spatial.PointClouds;
using GarviTor.Spatial.PointMatching;
using GarviTor.Spatial.Transformations;
using GarviTor.Spatial.ZEB;
using GarviTor.Utilities.Collections;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Registration.ICP
{
    public static class ControlPointAligner
    {
        /// <summary>
        /// Also used as a sentinel: AlignControlPointsAllowingCoarseOnly compares the returned
        /// message against this exact string to tell an ICP failure apart from input errors.
        /// </summary>
        private const string s_ICPFailureMessage = "ICP fine registration did not converge.";

        /// <summary>
        /// Returns true when fine alignment succeeded, or when only ICP failed; in that case
        /// icpFailed is set and the ref outputs hold coarse-only points. Returns false for input
        /// validation failures.
        /// </summary>
        public static bool AlignControlPointsAllowingCoarseOnly(
            IList<StaticPoint> allComparisonStatics,
            IList<GeoXYZDataPoint> matchedReferenceControlPoints,
            IList<GeoXYZDataPoint> matchedComparisonControlPoints,
            IList<GeoXYZDataPoint> firstMatchingCountComparisonControlPoints,
            ref IList<GeoXYZDataPoint> alignedAllComparisonPoints,
            ref IList<GeoXYZDataPoint> alignedMatchingCountComparisonPoints,
            out bool icpFailed,
            out string errorMessage)
        {
            icpFailed = false;
            if (AlignControlPoints(allComparisonStatics,
                matchedReferenceControlPoints,
                matchedComparisonControlPoints,
                firstMatchingCountComparisonControlPoints,
                ref alignedAllComparisonPoints,
                ref alignedMatchingCountComparisonPoints,
                out errorMessage,
                true))
            {
                return true;
            }

            if (errorMessage == s_ICPFailureMessage)
            {
                icpFailed = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adapts StaticPoint input by projecting each item to its XYZ and discards the composed
        /// transformation matrix.
        /// </summary>
        public static bool AlignControlPoints(IList<StaticPoint> allComparisonStatics,
            IList<GeoXYZDataPoint> matchedReferenceControlPoints,
            IList<GeoXYZDataPoint> matchedComparisonControlPoints,
            IList<GeoXYZDataPoint> firstMatchingCountComparisonControlPoints,
            ref IList<GeoXYZDataPoint> alignedAllComparisonPoints,
            ref IList<GeoXYZDataPoint> alignedMatchingCountComparisonPoints,
            out string errorMessage,
            bool allowCoarseOnly = false)
        {
            Matrix<double> tempMatrix;
            return AlignControlPoints(allComparisonStatics.Select(x => x.XYZ).ToList(),
                matchedReferenceControlPoints,
                matchedComparisonControlPoints,
                firstMatchingCountComparisonControlPoints,
                ref alignedAllComparisonPoints,
                ref alignedMatchingCountComparisonPoints,
                out tempMatrix,
                out errorMessage,
                allowCoarseOnly);
        }

        public static bool AlignControlPoints(IList<GeoXYZDataPoint> allComparisonStatics,
            IList<GeoXYZDataPoint> matchedReferenceControlPoints,
            IList<GeoXYZDataPoint> matchedComparisonControlPoints,
            IList<GeoXYZDataPoint> firstMatchingCountComparisonControlPoints,
            ref IList<GeoXYZDataPoint> alignedAllComparisonPoints,
            ref IList<GeoXYZDataPoint> alignedMatchingCountComparisonPoints,
            out Matrix<double> transformationMatrix,
            out string errorMessage,
            bool allowCoarseOnly = false)
        {
            // All outputs are cleared first, so every false return leaves them null unless the
            // coarse-only branch below fills the point lists.
            alignedAllComparisonPoints = null;
            alignedMatchingCountComparisonPoints = null;
            transformationMatrix = null;

            if (allComparisonStatics.IsNullOrEmpty())
            {
                errorMessage = "No comparison points to align.";
                return false;
            }

            if (matchedReferenceControlPoints.IsNullOrEmpty() || matchedComparisonControlPoints.IsNullOrEmpty())
            {
                errorMessage = "No matched points to use for alignment.";
                return false;
            }

            // Matched points are paired by index, so the two lists must have equal length.
            if (matchedReferenceControlPoints.Count != matchedComparisonControlPoints.Count)
            {
                errorMessage = "Number of matched points do not match.";
                return false;
            }

            // The reference is centred with originalRefTransformMatrix; its negated translation,
            // moveRefToOriginMatrix, is applied last to return results to the reference frame.
            var originalRefTranslation = matchedReferenceControlPoints.GetTranslationToOrigin();
            var originalRefTransformMatrix = originalRefTranslation.ToTransformationMatrix();
            var moveRefToOriginMatrix = (originalRefTranslation * -1).ToTransformationMatrix();
            var moveComparisonToOriginMatrix = matchedComparisonControlPoints.GetTranslationToOrigin().ToTransformationMatrix();

            var refCenteredPoints = matchedReferenceControlPoints.TransformBy(originalRefTransformMatrix);
            var comparisonMovedToRef = matchedComparisonControlPoints.TransformBy(moveComparisonToOriginMatrix);

            // Each list's angles are compared pairwise by index with the other list's, so the
            // element order must match.
            var refAngles = PointMatching.AnglesBetweenPoints(refCenteredPoints);

            var comparisonAngles = PointMatching.AnglesBetweenPoints(comparisonMovedToRef);

            // Differences are in degrees; they are converted to radians only after averaging.
            var differences = comparisonAngles.Zip(refAngles, (x, y) => x - y);

            var posCount = differences.Count(x => x >= 0);

            // Handles wrap-around when the differences have mixed signs. For example, 179 and -179
            // give a first negative of 181 after adding 360, and a first positive of 179. These
            // are within 30, so -179 becomes 181 and the average is 180 instead of 0.
            if (posCount > 0 && posCount < differences.Count())
            {
                double minNeg = differences.Where(x => x < 0).FirstOrDefault() + 360;
                double maxPos = differences.Where(x => x >= 0).FirstOrDefault();

                if (Math.Abs(minNeg - maxPos) < 30)
                {
                    differences = differences.Select(x => x < 0 ? x + 360 : x);
                }
            }

            // Every matched pair contributes equally to the single rotation angle about Z.
            double averageDifference = Trig.DegreeToRadian(differences.Average());

            double cosOfRotationAngle = Trig.Cos(averageDifference);
            double sinOfRotationAngle = Trig.Sin(averageDifference);

            var rotatedComparisonMatched = comparisonMovedToRef.Select(x => Rotations.RotateXY(cosOfRotationAngle, sinOfRotationAngle, x));

            // After rotation, the per-axis mean of comparison minus reference gives the remaining
            // coarse offset.
            var xTranslation = rotatedComparisonMatched.Zip(refCenteredPoints, (x, y) => x.X - y.X).Average();
            var yTranslation = rotatedComparisonMatched.Zip(refCenteredPoints, (x, y) => x.Y - y.Y).Average();
            var zTranslation = rotatedComparisonMatched.Zip(refCenteredPoints, (x, y) => x.Z - y.Z).Average();

            // Rotation in the XY block plus the negated mean offset, so the matrix maps centred
            // comparison points towards the centred reference.
            var coarseIcpMatrix = Matrix<double>.Build.DenseIdentity(4);
            coarseIcpMatrix[0, 0] = (cosOfRotationAngle);
            coarseIcpMatrix[0, 1] = -sinOfRotationAngle;
            coarseIcpMatrix[1, 0] = (sinOfRotationAngle);
            coarseIcpMatrix[1, 1] = (cosOfRotationAngle);
            coarseIcpMatrix[0, 3] = (-xTranslation);
            coarseIcpMatrix[1, 3] = (-yTranslation);
            coarseIcpMatrix[2, 3] = (-zTranslation);
            var coarseTranslation = new GeoXYZDataPoint(xTranslation, yTranslation, zTranslation);
            // These coarse-aligned matched points are the source cloud for ICP.
            var movedComparisonPoints = rotatedComparisonMatched.Select(x => x.TranslatePoint(coarseTranslation)).ToList();

            // List 0 always holds all comparison points; list 1 exists only when
            // firstMatchingCountComparisonControlPoints is given. Both use the comparison
            // centring, not the reference one.
            var allPointLists = new List<List<GeoXYZDataPoint>>
            {
                allComparisonStatics.TransformBy(moveComparisonToOriginMatrix).ToList()
            };

            if (firstMatchingCountComparisonControlPoints != null)
            {
                allPointLists.Add(firstMatchingCountComparisonControlPoints.TransformBy(moveComparisonToOriginMatrix).ToList());
            }

            // Lazily applies the same coarse rotation and translation to each list;
            // points.ElementAt(1) is only read when the second list was added.
            var points = allPointLists.Select(x => x.Select(y => Rotations.RotateXY(cosOfRotationAngle, sinOfRotationAngle, y)).Select(y => y.TranslatePoint(coarseTranslation)));

            var options = new ICPOptions
            {
                TransformationEstimation = EstimationType.EstimationPointToPlane
            };

            // The centred reference is the target and the coarse-moved matched comparison points
            // are the source, each passed as separate X, Y and Z arrays.
            if (!DllWrapper.ICP3D(refCenteredPoints.Select(x => x.X).ToArray(),
                refCenteredPoints.Select(x => x.Y).ToArray(),
                refCenteredPoints.Select(x => x.Z).ToArray(),
                movedComparisonPoints.Select(x => x.X).ToArray(),
                movedComparisonPoints.Select(x => x.Y).ToArray(),
                movedComparisonPoints.Select(x => x.Z).ToArray(),
                options, out var results, false))
            {
                errorMessage = s_ICPFailureMessage;

                // In coarse-only mode, the point outputs receive the coarse alignment re-offset
                // into the reference frame. The transformation matrix stays null and false is
                // still returned.
                if (allowCoarseOnly)
                {
                    alignedAllComparisonPoints = points.ElementAt(0).TransformBy(moveRefToOriginMatrix);

                    if (firstMatchingCountComparisonControlPoints != null)
                    {
                        alignedMatchingCountComparisonPoints = points.ElementAt(1).TransformBy(moveRefToOriginMatrix);
                    }
                }

                return false;
            }

            // The ICP transform acts in the centred reference frame, so it is applied before the
            // reference re-offset.
            var transformationMatrix1 = results.Transformation;
            alignedAllComparisonPoints = points.ElementAt(0).TransformBy(transformationMatrix1);
            alignedAllComparisonPoints = alignedAllComparisonPoints.TransformBy(moveRefToOriginMatrix);
            if (firstMatchingCountComparisonControlPoints != null)
            {
                alignedMatchingCountComparisonPoints = points.ElementAt(1).TransformBy(transformationMatrix1);
                alignedMatchingCountComparisonPoints = alignedMatchingCountComparisonPoints.TransformBy(moveRefToOriginMatrix);
            }

            // Read right to left: centre the comparison, apply the coarse rotation and offset,
            // apply the ICP refinement, then shift back into the reference frame.
            transformationMatrix = moveRefToOriginMatrix * transformationMatrix1 * coarseIcpMatrix * moveComparisonToOriginMatrix;
            errorMessage = "";
            return true;
        }
    }
}
