/*
 * Extension methods over matched point pairs. One applies a 4x4 affine transform to the comparison
 * side of each pair, and the other wraps a sequence in a CorrespondingPointSet3D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using PointsLib.Images.ImageProcessing;

namespace PointsLib.Utility
{
    public static class PointMatchExtensions
    {
        public static IEnumerable<PointMatchWithFitness> TransformComparisonBy(this IEnumerable<PointMatchWithFitness> correspondingPoints, RealMatrix transformationMatrix)
        {
            if (correspondingPoints == null)
            { 
                throw new ArgumentNullException("correspondingPoints"); 
            }
            if (transformationMatrix == null) 
            { 
                throw new ArgumentNullException("transformationMatrix"); 
            }

            if (transformationMatrix.Columns != 4 || transformationMatrix.Rows != 4)
            {
                throw new InvalidOperationException("matrix must be 4x4");
            }

            // The query is deferred, so the transform runs when the result is enumerated, but the
            // argument checks above run at call time. AsOrdered keeps the output in input order
            // despite the parallel run, and each reference point and fitness is carried over
            // unchanged.
            return correspondingPoints.AsParallel().AsOrdered().Select((PointMatchWithFitness pts) =>
                new PointMatchWithFitness(
                    pts.ReferencePoint,
                    CoordinateFactory.Create3DCartesian(pts.ComparisonPoint.AsVector3d().AffineTransformBy(transformationMatrix)),
                    pts.Fitness)
                );
        }

        public static CorrespondingPointSet3D<T> AsCorrespondingPointSet3D<T>(this IEnumerable<T> correspondingPoints) where T : IMatchedPoint
        {
            return new CorrespondingPointSet3D<T>(correspondingPoints);
        }
    }
}
