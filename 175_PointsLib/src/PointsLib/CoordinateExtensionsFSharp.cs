/*
 * Computes the squared distance, the distance and the displacement vector between two
 * I3DCoordinate points, as extension methods. DistanceToPoint takes the square root of
 * SqDistanceToPoint, and DisplacementToPoint returns the per-axis difference as a
 * MathsLib.Vector3d.
 */
using MathsLib;
using PointsLib.Utility;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Quotations;

namespace PointsLib
{
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    public static class CoordinateExtensionsFSharp
    {
        public static double SqDistanceToPoint(this I3DCoordinate pt1, I3DCoordinate pt2)
        {
            //from fsharp
            if (pt1 == null)
            {
                // A null first point is passed, with its name "pt1", to ReflectionUtils before any
                // coordinate is read.
                ReflectionUtils.raiseReflectiveArgumentNullException<Unit>(FSharpExpr.ValueWithName<I3DCoordinate>(pt1, "pt1"));
            }
            if (pt2 == null)
            {
                ReflectionUtils.raiseReflectiveArgumentNullException<Unit>(FSharpExpr.ValueWithName<I3DCoordinate>(pt2, "pt2"));
            }
            // Sums the squared differences on each axis and takes no square root. For (0,0,0) and
            // (1,2,2) this gives 1+4+4 = 9.
            return (pt1.X - pt2.X) * (pt1.X - pt2.X) + (pt1.Y - pt2.Y) * (pt1.Y - pt2.Y) + (pt1.Z - pt2.Z) * (pt1.Z - pt2.Z);
        }

        public static double DistanceToPoint(this I3DCoordinate pt1, I3DCoordinate pt2)
        {
            //from fsharp
            if (pt1 == null)
            {
                ReflectionUtils.raiseReflectiveArgumentNullException<Unit>(FSharpExpr.ValueWithName<I3DCoordinate>(pt1, "pt1"));
            }
            if (pt2 == null)
            {
                ReflectionUtils.raiseReflectiveArgumentNullException<Unit>(FSharpExpr.ValueWithName<I3DCoordinate>(pt2, "pt2"));
            }
            // Square root of the squared distance, so the example points above are 3 apart.
            return System.Math.Sqrt(SqDistanceToPoint(pt1, pt2));
        }



        public static Vector3d DisplacementToPoint(this I3DCoordinate pt1, I3DCoordinate pt2)
        {
            //from fsharp
            if (pt1 == null)
            {
                ReflectionUtils.raiseReflectiveArgumentNullException<Unit>(FSharpExpr.ValueWithName<I3DCoordinate>(pt1, "pt1"));
            }
            if (pt2 == null)
            {
                ReflectionUtils.raiseReflectiveArgumentNullException<Unit>(FSharpExpr.ValueWithName<I3DCoordinate>(pt2, "pt2"));
            }
            // Subtracts pt1 from pt2, so the vector points from pt1 toward pt2 and pt1 plus the
            // result lands on pt2.
            return new MathsLib.Vector3d(pt2.X - pt1.X, pt2.Y - pt1.Y, pt2.Z - pt1.Z);
        }
    }
}
