/*
 * Per-cell bodies of two closures that build a 2D result. One hands func the row, the column and
 * that cell; the other hands it the matching cells of two arrays.
 */
using Microsoft.FSharp.Core;

namespace MathsLib
{
    // The Invoke halves of the cell closures declared in Array2D.cs.
    public static partial class Array2D
    {
        internal sealed partial class MapClosure2d<T, U>
        {
            public override U Invoke(int row, int column)
            {
                return FSharpFunc<int, int>.InvokeFast(func, row, column, array[row, column]);
            }
        }

        internal sealed partial class MapClosure2<T, U, V>
        {
            public override V Invoke(int row, int column)
            {
                // Both arrays are read at the same indices, so array2 must cover every (row,
                // column) this is called with, or the read throws.
                return FSharpFunc<T, U>.InvokeFast(func, array1[row, column], array2[row, column]);
            }
        }
    }
}
