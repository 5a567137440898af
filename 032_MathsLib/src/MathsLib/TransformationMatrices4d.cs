/*
 * Creates 4×4 homogeneous transformation matrices as RealMatrix values: a translation, rotations
 * about each coordinate axis, and a rotation about an arbitrary axis. Each method writes its
 * entries row by row into nested F# lists, turns them into a two-dimensional array with
 * CreateArray2D, and passes that array to the RealMatrix constructor. The fixed-axis rotations
 * compute cosine and sine from the angle in radians. The arbitrary-axis version takes a rotation
 * from RotationRealMatrix and pads its top-left 3×3 block with a final row and column that are
 * zero except for a 1 in the corner.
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
    public static class TransformationMatrices4d
    {
        /// <summary>
        /// Identity matrix with the translation's X, Y and Z in the last column, so a column vector
        /// (x, y, z, 1) multiplied on the right becomes (x + X, y + Y, z + Z, 1).
        /// </summary>
        public  static RealMatrix  createTranslation(Vector3d translation)
        {
            var matrix = Extra.CreateArray2D<FSharpList<double>, double>(FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(1.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(translation.XComponent, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(translation.YComponent, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Cons(translation.ZComponent, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Empty)))));

            return new RealMatrix(ref matrix);
        }
        /// <summary>
        /// Keeps x fixed and rotates in the y–z plane; at 90° (cos 0, sin 1) the column vector (0,
        /// 1, 0, 1) maps to (0, 0, 1, 1).
        /// </summary>
        public static RealMatrix createRoatationAboutX(Angle angle)
        {
            
            // Cosine and sine are computed once and reused; for exactly π/2 radians Math.Cos
            // returns about 6e-17 rather than 0, so results carry that rounding.
            var Cos = Math.Cos(angle.InRadians);
            
            var Sin = Math.Sin(angle.InRadians);

            var matrix = Extra.CreateArray2D<FSharpList<double>, double>(FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(1.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(Cos, FSharpList<double>.Cons(-Sin, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(Sin, FSharpList<double>.Cons(Cos, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Empty)))));
            return new RealMatrix(ref matrix);
        }


        /// <summary>
        /// Keeps y fixed; sin sits at row 0, column 2 and -sin at row 2, column 0, the reverse of
        /// the X and Z layouts, so 90° maps (1, 0, 0, 1) to (0, 0, -1, 1).
        /// </summary>
        public static RealMatrix createRoatationAboutY(Angle angle)
        {
            

            var Cos = Math.Cos(angle.InRadians);

            var Sin = Math.Sin(angle.InRadians);

            var matrix = Extra.CreateArray2D<FSharpList<double>, double>(FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(Cos, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(Sin, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(-Sin, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(Cos, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Empty)))));
            return new RealMatrix(ref matrix);
        }

        /// <summary>
        /// Keeps z fixed and rotates in the x–y plane; 90° maps the column vector (1, 0, 0, 1) to
        /// (0, 1, 0, 1).
        /// </summary>
        public static RealMatrix createRoatationAboutZ(Angle angle)
        {
          

            var Cos = Math.Cos(angle.InRadians);


            var Sin = Math.Sin(angle.InRadians);

            var matrix = Extra.CreateArray2D<FSharpList<double>, double>(FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(Cos, FSharpList<double>.Cons(-Sin, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(Sin, FSharpList<double>.Cons(Cos, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Empty)))));
            return new RealMatrix(ref matrix);
        }

        /// <summary>
        /// The argument-count attribute lets F# callers see this as a curried function of the
        /// angle, then the axis vector.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static RealMatrix createRoataionAboutAxis(Angle angle, Vector3d vector)
        {
            // Only the top-left 3×3 elements of this rotation are read below, through its matrix
            // field.
            var aArbitraryAxisMatrix = RotationRealMatrix.ArbitraryAxisRotationMatrix(angle, vector);
            // Copies the nine rotation elements into rows 0–2, columns 0–2, appends 0 to each of
            // those rows and adds a final row (0, 0, 0, 1), so the result rotates without
            // translating.
            var rot = FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(RealMatrixOps.getElement(0, 0,
                aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(RealMatrixOps.getElement(0, 1, aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(RealMatrixOps.getElement(0, 2, aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(RealMatrixOps.getElement(1, 0,
                                                                                                                                                         aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(RealMatrixOps.getElement(1, 1, aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(RealMatrixOps.getElement(1, 2, aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(RealMatrixOps.getElement(2, 0,
                                                                                                                                                                                                                                                                                                                                                                                        aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(RealMatrixOps.getElement(2, 1, aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(RealMatrixOps.getElement(2, 2, aArbitraryAxisMatrix.matrix), FSharpList<double>.Cons(0.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Cons(FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(0.0, FSharpList<double>.Cons(1.0, FSharpList<double>.Empty)))), FSharpList<FSharpList<double>>.Empty))));
            // Unlike the other methods, this one builds the list first and converts it separately;
            // CreateArray2D needs rows of equal length, here four.
            var matrix = Extra.CreateArray2D<FSharpList<double>, double>(rot);
            return new RealMatrix(ref matrix);
        }
    }
}
