/*
 * Orients a vector relative to the direction from the origin to a point, using the sign of their
 * dot product.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace PointsLib.Maths
{
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)7)]
    public static class Vector3dFunctions
    {
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
		{
			1,
			1
		})]
        public static global::MathsLib.Vector3d flipAwayFrom0WhenPointingFrom<a>(a point, global::MathsLib.Vector3d vec) where a : I3DCoordinate
        {
            // A positive dot product keeps vec, and zero or negative negates it. For example,
            // point (1,0,0) with vec (−1,0,0) gives (1,0,0).
            return (!(point.AsVector3d().Dot(vec) <= 0.0)) ? vec : (-vec);
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[]
		{
			1,
			1
		})]
        public static global::MathsLib.Vector3d flipTowards0WhenPointingFrom<a>(a point, global::MathsLib.Vector3d vec) where a : I3DCoordinate
        {
            // This is the mirror rule: a positive dot product negates vec, and zero or negative
            // keeps it.
            return (!(point.AsVector3d().Dot(vec) <= 0.0)) ? (-vec) : vec;
        }
    }
}
