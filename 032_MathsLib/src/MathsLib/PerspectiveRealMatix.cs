/*
 * Builds a 4×4 perspective projection matrix from a field of view, an aspect ratio and near and
 * far distances, and returns it wrapped in a RealMatrix after two input checks.
 */
using System;
using Extra = Microsoft.FSharp.Core.ExtraTopLevelOperators;
using Library = Microsoft.FSharp.Collections.ListModule;
using MathsLib;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class PerspectiveRealMatix
    {
        

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        public static RealMatrix createPerspectiveMatrix(double fieldOfView, double aspectRatio, double nearDistance, double farDistance)
        {

            // Zero passes this check, but Math.Tan(0) is 0, so y below becomes positive infinity.
            if (fieldOfView < 0)
            {
                throw new Exception("fov cannot be less than zero");
            }
            if (aspectRatio == 0)
            {
                throw new Exception("aspect ration must not be zero");
            }
            // This depth range divides both depth terms; if near equals far it is zero, and the
            // double divisions give infinity or NaN rather than throwing.
            var x = farDistance - nearDistance;
            
            // Math.Tan works in radians: a field of view of π/2 gives tan(π/4) = 1, so y = 1, and
            // an aspect ratio of 2 then puts 0.5 in the top-left cell.
            var y = 1 / Math.Tan((0.5 * fieldOfView));
            

           
            
            // Rows are listed top to bottom; with near 1 and far 3, x = 2, which gives 1.5 at row
            // 2, column 2 and -1.5 at row 3, column 2.
            var m = Extra.CreateArray2D<FSharpList<double>, double>(FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(y / aspectRatio, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(y, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(farDistance / x, FSharpList<double>.Cons(1.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons((-farDistance * nearDistance) / x, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Empty)))));
            return new RealMatrix(ref m);


        }
    }
}
