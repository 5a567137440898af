/*
 * Finds the smallest interior angle of a 3D triangle and turns any ITriangle implementation into a
 * Triangle. It feeds the three rotations of the corners into a shared F# function object, which
 * measures the angle at the middle corner of each rotation, and then takes the minimum.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PointsLib.Triangulations;

namespace PointsLib
{
    internal static class Triangles
    {
        internal static MathsLib.Angle minimumAngle(Triangle triangle)
        {
            var (first, second, third) = (triangle.FirstCorner, triangle.SecondCorner, triangle.ThirdCorner);
            // Each tuple puts a different corner in the middle slot, so the three calls give the
            // three interior angles.
            var angles = ListModule.Map(TriangleAngleFunc.Instance, ListModule.OfArray(new[]
            {
                Tuple.Create(first, second, third),
                Tuple.Create(second, third, first),
                Tuple.Create(third, first, second)
            }));
            // The list always holds three angles, so Min never sees an empty list.
            var minimum = ListModule.Min(angles);
            return new MathsLib.Angle(minimum);
        }

        internal static Triangle fromITriangle<T>(T triangle) where T : ITriangle =>
            new Triangle(triangle.Vertex1, triangle.Vertex2, triangle.Vertex3);

        [Serializable]
        internal sealed class TriangleAngleFunc : FSharpFunc<Tuple<I3DCoordinate, I3DCoordinate, I3DCoordinate>, double>
        {
            /// <summary>
            /// The function holds no state, so one shared instance is reused for every call.
            /// </summary>
            internal static readonly TriangleAngleFunc Instance = new TriangleAngleFunc();

            internal TriangleAngleFunc()
            {
            }

            /// <summary>
            /// Measures the angle between the displacement from 2 to 1 and the displacement from 2
            /// to 3. This is the interior angle at corner 2.
            /// </summary>
            public override double Invoke(Tuple<I3DCoordinate, I3DCoordinate, I3DCoordinate> corners)
            {
                var displacement1 = CoordinateExtensionsFSharp.DisplacementToPoint(corners.Item2, corners.Item1);  // from 2 to 1
                var displacement2 = CoordinateExtensionsFSharp.DisplacementToPoint(corners.Item2, corners.Item3);  // from 2 to 3
                var angle = displacement1.AngleBetween(displacement2);
                // Math.Abs keeps the result non-negative whatever sign AngleBetween yields, so Min
                // compares magnitudes.
                return Math.Abs(angle.InRadians);
            }
        }
    }
}
